using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Loader : MonoBehaviour {
	public string clientLevel;
	public string serverLevel;
	public Rect clientRect;
	public Rect serverRect;
	public virtual IEnumerator Start() {
		UnityRuntimeServices.Invoke(CLog.o, "AddEntry", new object[] { MessageLevel.Normal, "Unity Booting..." }, typeof(MonoBehaviour));
		yield return new WaitForSeconds(3);
		UnityRuntimeServices.Invoke(CLog.o, "AddEntry", new object[] { MessageLevel.Normal, "Unity Booted || Status: NORMAL" }, typeof(MonoBehaviour));
	}
	public virtual void OnGUI() {
		if (GUI.Button(clientRect, "Client")) Application.LoadLevel(clientLevel);
		if (GUI.Button(serverRect, "Server")) Application.LoadLevel(serverLevel);
	}
}
