/*
 * Exposes the most recently awakened Dump through a static instance field.
 */
using UnityEngine;

public class Dump : MonoBehaviour {
	public static Dump instance;
	
	void Awake() {
		instance = this;
	}
}
