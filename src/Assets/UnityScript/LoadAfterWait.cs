/*
 * Loads the named level once the wait, in seconds, has elapsed from Start.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class LoadAfterWait : MonoBehaviour {
	public float wait;
	public string level;
	public virtual IEnumerator Start() {
		yield return new WaitForSeconds(wait);
		Application.LoadLevel(level);
	}
}
