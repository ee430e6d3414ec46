/*
 * Collects log lines as "[Level] message" and draws them in a scrolling window across the bottom
 * quarter of the screen. y is the content height: it starts at 5 and grows 20 per entry, matching
 * the 20-pixel spacing LogWindow uses. AddEntry pushes the scroll position far down so the newest
 * line shows.
 */
using System;
using UnityEngine;

[Serializable]
public class CLog : MonoBehaviour {
	[NonSerialized]
	public static Component o;
	public UnityScript.Lang.Array log = new UnityScript.Lang.Array();
	public int y = 5;
	public Vector2 scrollPosition;
	public virtual void AddEntry(MessageLevel level, string message) {
		log.Add("[" + level + "] " + message);
		y += 20;
		scrollPosition.y = 100000000;
	}
	public virtual void OnGUI() {
		GUI.Window(101, new Rect(0, Screen.height / 4 * 3, Screen.width, Screen.height / 4), LogWindow, "Log");
	}
	public virtual void LogWindow(int windowID) {
		scrollPosition = GUI.BeginScrollView(new Rect(10, 20, Screen.width - 20, Screen.height / 4 - 30), scrollPosition, new Rect(0, 0, Screen.width - 40, y));
		int u = 5;
		foreach (string c in log) {
			GUI.Label(new Rect(0, u, 1000, 30), c);
			u += 20;
		}
		GUI.EndScrollView();
	}
	public virtual void Start() {
		o = this;
	}
}
