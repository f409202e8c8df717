using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps the camera turned toward the ball; PlayerInfo hands the ball in when play starts.
/// </summary>
public class ZoomLockOn : MonoBehaviour {
	public Transform ball;

	void LateUpdate() {
		if( ball != null )	transform.LookAt( ball );
	}
}
