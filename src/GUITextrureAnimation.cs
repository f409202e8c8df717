/*
 * Shows one GUI texture of a set at a time, stepping to the next after each interval and wrapping
 * back to the first; Start shows only the first.
 */
using UnityEngine;

public class GUITextrureAnimation : MonoBehaviour {
	public GUITexture[] textures;
	public float interval = 0.75f;
	int length;
	int currentIndex;
	float cool;

	// Use this for initialization
	void Start () {
		length = textures.Length;
		currentIndex = 0;
		for(int i = 0; i < length; i++) {
			if(i == currentIndex) {
				if(textures[i] != null)
					textures[i].enabled = true;
			} else {
				if(textures[i] != null)
					textures[i].enabled = false;
			}
		}
		cool = interval;
	}
	
	// Update is called once per frame
	void Update () {
		// The timer has to fall below zero, so each step takes slightly more than interval. With
		// an empty array only the timer runs and no index is touched.
		if(cool < 0f && length > 0) {
			cool = interval;
			if(textures[currentIndex] != null)
				textures[currentIndex].enabled = false;
			currentIndex++;
			if(currentIndex >= length) {
				currentIndex = 0;
			}
			if(textures[currentIndex] != null)
				textures[currentIndex].enabled = true;
		} else {
			cool -= Time.deltaTime;
		}
	}
}
