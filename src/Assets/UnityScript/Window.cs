/*
 * Holds a window's name and rect and a list of its controls. Each AddControl call appends one
 * Control, so controls keeps the order in which they were added. The three-argument overload
 * passes a null command.
 */
using System;
using UnityEngine;

[Serializable]
public class Window {
	public string name;
	public Rect rect;
	public UnityScript.Lang.Array controls = new UnityScript.Lang.Array();
	public Window(string name, Rect rect) {
		this.name = name;
		this.rect = rect;
	}
	public virtual void AddControl(int type, Rect rect, string text) {
		AddControl(type, rect, text, null);
	}
	public virtual void AddControl(int type, Rect rect, string text, string command) {
		controls.Push(new Control(type, rect, text, command));
	}
}

// type 0 is a label, 1 a button that evaluates command, 2 a text field.
[Serializable]
public class Control {
	public int type;
	public Rect rect;
	public string text;
	public string command;
	public Control(int type, Rect rect, string text, string command) {
		this.type = type;
		this.rect = rect;
		this.text = text;
		this.command = command;
	}
}
