/*
 * Shows a digit by flipping between prepared digit objects. Start stacks them all on this
 * transform, with every one but the first turned 180° about x and hidden. Show reveals the new
 * digit's turned face, and Flip rotates it to the front while the old one turns away and is
 * hidden.
 */
using UnityEngine;
using System.Collections;

public class HUIDigit : MonoBehaviour {
	public int digit;
	public GameObject[] number;
	public float speed;

	int current;
	int previous;

	Quaternion fliped;




	void Start () {
		digit = 0;
		previous = 0;

		number[0].SetActive(true);

		number[0].transform.position = transform.position;
		number[0].transform.rotation = transform.rotation;
		fliped = Quaternion.Euler(
			transform.rotation.eulerAngles.x + 180f,
			transform.rotation.eulerAngles.y,
			transform.rotation.eulerAngles.z);
		for(int i = 1; i < number.Length; i++) {
			number[i].transform.position = transform.position;
			number[i].transform.rotation = fliped;
			number[i].SetActive(false);
		}

		this.enabled = false;
	}


	#region interface
	public float getWidth() {
		return guiTexture.texture.width;
	}

	public float getHeight() {
		return guiTexture.texture.height;
	}

	public void Show(int digit) {
		// Out-of-range values show 0, so Show(12) acts like Show(0).
		if(digit < 0 || digit > 9)
			digit = 0;

		if(this.digit != digit) {
			// Calling Show again mid-flip ends that flip and hides the face it was turning away.
			StopAllCoroutines();
			if(previous != this.digit)
				number[previous].SetActive(false);
			previous = this.digit;
			this.digit = digit;

			number[digit].transform.rotation = fliped;
			number[digit].SetActive(true);

			StartCoroutine(Flip());
		}
	}

	public void hide() {
		guiTexture.texture = null;
	}

	public int getDigit() {
		return digit;
	}
	#endregion

	#region coroutines

	IEnumerator Flip() {
		float phase = 0f;
		// phase grows by speed per second of fixed-step time, so with speed 2 the flip takes about
		// half a second; a speed of 0 never finishes.
		while(phase <= 1f) {
			number[previous].transform.rotation = Quaternion.Lerp(transform.rotation, fliped, phase);
			number[digit].transform.rotation = Quaternion.Lerp(fliped, transform.rotation, phase);

			phase += speed * Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		// The last step can stop short of 1, so the new face is snapped to the exact rotation.
		number[digit].transform.rotation = transform.rotation;
		number[previous].SetActive(false);
	}
	#endregion

}
