/*
 * Shows frames per second in the GUIText, counted by a coroutine that ticks once per frame and
 * refreshes after more than a second.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour {

	public int  fps;
	public float time;
	
	void Start ()
	{
		fps = 0;
		time = 0;
		guiText.text = "FPS 0";
		this.enabled = false;
		StartCoroutine(UpdateFPS());
	}
	
	IEnumerator UpdateFPS()
	{
		while (true)
		{
			fps++;
			
			float delta = Time.time - time;
			if (delta > 1)
			{
				// Example: 90 frames over 1.5 s show 60.
				fps = (int)(fps/delta);
                guiText.text = "FPS " + fps;
                fps = 0;
                time = Time.time;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
