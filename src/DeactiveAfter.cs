/*
 * Deactivates the object time seconds after each enable, and restarts the wait on every enable.
 */
using UnityEngine;
using System.Collections;

public class DeactiveAfter : MonoBehaviour {
	public float time;
	
	void OnEnable() {
		StartCoroutine( DeactiveMeAfter( time ) );
	}

	IEnumerator DeactiveMeAfter( float time ) {
		yield return new WaitForSeconds( time );
		gameObject.SetActive( false );
	}
}
