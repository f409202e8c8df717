/*
 * Exposes the last awakened GameRoot through a static instance field; it otherwise does nothing.
 */
using UnityEngine;

public class GameRoot : MonoBehaviour
{
	public static GameRoot instance;

	void Awake() {
		instance = this;
	}

	void Start() {
	}

	void Update() {
	}
}
