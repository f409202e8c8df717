/*
 * Button that, once pressed, goes inactive and steps through cool-up animation frames over
 * coolTime. When the frames finish it becomes active again if coolDownActive is still set.
 * IsPressed reports each accepted press once.
 */
using UnityEngine;
using System.Collections;

public class HUISimpleCoolDownButton : HUIButton {
	public float coolTime = 1f;
	public bool coolDownActive;
	public GameObject[] coolUpAnimation;

	public float timeSlice;
	int currentIndex;

	public bool buttonPressed = false;

	void Awake() {
		coolDownActive = false;
		buttonPressed = false;
		isActive = true;
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		if(coolUpAnimation.Length > 0)
			timeSlice = coolTime / coolUpAnimation.Length;
		else
			timeSlice = coolTime;

		int length = coolUpAnimation.Length;
		coolUpAnimation[0].SetActive(true);
		for(int i = 1; i < length; i++) {
			coolUpAnimation[i].SetActive(false);
		}
	}

	public override void PressButton ()
	{
		if(isActive)
		{
			// Only a press while active starts a cooldown; presses during one still count and play
			// effects.
			base.PressButton ();
			isActive = false;
			buttonPressed = true;
			StartCoroutine(CoolDownCheck());
		}
		else
		{
			base.PressButton ();
		}
	}
	
	public IEnumerator CoolDownCheck() {
		// The press stays down for a frame, a fixed step and another frame before it is released.
		yield return null;
		yield return new WaitForFixedUpdate();
		yield return null;
		ReleaseButton();
		currentIndex = 0;
		int length = coolUpAnimation.Length;
		for(int i = 0; i < length; i++) {
			for(int j = 0; j < length; j++) {
				if(currentIndex == j) {
					coolUpAnimation[j].SetActive(true);
				}
				else {
					coolUpAnimation[j].SetActive(false);
				}
			}
			yield return new WaitForSeconds(timeSlice);
			currentIndex++;
		}

		coolUpAnimation[0].SetActive(true);
		for(int j = 1; j < length; j++) {
			coolUpAnimation[j].SetActive(false);
		}

		ReleaseButton();

		// A Deactivate during the cooldown clears coolDownActive, so the button stays inactive
		// afterwards.
		if(coolDownActive) {
			isActive = true;
		}
	}

	public override void Activate ()
	{
		isActive = true;
		coolDownActive = true;

		buttonPressed = false;

		if(pressed) {
			ReleaseButton();
		}
	}

	public override void Deactivate ()
	{
		coolDownActive = false;
		isActive = false;

		buttonPressed = false;
	}

	public override bool IsPressed ()
	{
		bool result = buttonPressed;
		buttonPressed = false;
		return result;
	}

}
