using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes the camera's local position along one axis for duration seconds, fading out, then puts
/// it back. A new shake restarts from the position held before the first one.
/// </summary>
public class Shake : MonoBehaviour {
	public float amount = 0.1f;		// Largest offset in local units
	public float duration = 0.3f;	// Seconds
	public float frequency = 20.0f;	// Swings per second

	Vector3 origin;
	bool isShaking = false;

	public void ShakeX() {
		StartShake( Vector3.right );
	}

	public void ShakeY() {
		StartShake( Vector3.up );
	}

	void StartShake( Vector3 axis ) {
		if( !isShaking )	origin = transform.localPosition;
		StopAllCoroutines();
		StartCoroutine( Shaking( axis ) );
	}

	IEnumerator Shaking( Vector3 axis ) {
		isShaking = true;
		for( float time = 0.0f; time < duration; time += Time.deltaTime ) {
			float offset = Mathf.Sin( time * frequency * GlobalDictionary.TwoPI ) * amount * ( 1.0f - time / duration );
			transform.localPosition = origin + axis * offset;
			yield return null;
		}
		transform.localPosition = origin;
		isShaking = false;
	}

	// Disabling stops the coroutine, so the position is put back here.
	void OnDisable() {
		if( isShaking ) {
			transform.localPosition = origin;
			isShaking = false;
		}
	}
}
