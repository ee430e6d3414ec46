/*
 * Writes two boot messages to the log, three seconds apart, and draws two buttons that load the
 * client or server level.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Loader : MonoBehaviour {
	public string clientLevel;
	public string serverLevel;
	public Rect clientRect;
	public Rect serverRect;
	public virtual IEnumerator Start() {
		((CLog)CLog.o).AddEntry(MessageLevel.Normal, "Unity Booting...");
		yield return new WaitForSeconds(3);
		((CLog)CLog.o).AddEntry(MessageLevel.Normal, "Unity Booted || Status: NORMAL");
	}
	public virtual void OnGUI() {
		// Both buttons are drawn on every OnGUI call, and a click loads that button's level.
		if (GUI.Button(clientRect, "Client")) Application.LoadLevel(clientLevel);
		if (GUI.Button(serverRect, "Server")) Application.LoadLevel(serverLevel);
	}
}
