/*
 * Keeps its game object across level loads and running unfocused, then removes itself.
 */
using System;
using UnityEngine;

[Serializable]
public class KeepOnLoad : MonoBehaviour {
	public virtual void Start() {
		Application.runInBackground = true;
		DontDestroyOnLoad(gameObject);
		Destroy(this);
	}
}
