/*
 * Destroys the object timeToLive seconds after Start.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour {
	public float timeToLive = 0.5f;

	void Start() {
		Destroy (gameObject, timeToLive);
		enabled = false;
	}
}
