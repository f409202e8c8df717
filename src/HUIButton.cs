/*
 * Screen button read from keys, touch or mouse, with GameObjects for its normal and pressed
 * images. Start, or OnEnable after a disable, works out the hit rect from the image's world
 * transform and starts CheckLoop. While the game runs or workingAtPasue is set, CheckLoop refits
 * the rect every frame, reads input through CheckPress and shows the image that matches the
 * pressed and active state. Presses and releases are counted in pairs, so sound and vibration fire
 * once per press. A click is flagged when the pointer lifts after staying inside, and isToggle
 * makes clicks flip the state.
 */
using UnityEngine;
using System.Collections;


//-----------------------------------------------------------------------------
// Class definition
//-----------------------------------------------------------------------------



public class HUIButton : Button
{
	public GameObject buttonImg;
	public GameObject pressedImg;

	public KeyCode assignedKey;
	public KeyCode secondaryKey;

	public Rect buttonRect;
	public int pressCount;
	public int releaseCount;
	public Vector2 inputPosition;

	public bool debugRect = false;

	public bool workingAtPasue = false;

	public float scaleFactor = 1f;

	public int pressVibrationTimeMilli = 50;
	public int releaseVibrationTimeMilli = 10;
	
	public AudioClip clickOnSound;
	public AudioClip clickOffSound;
	public AudioClip clickSound;

	public int clickCount = 0;

	protected bool isToggle;
	protected bool isActive = true;
	public bool activeWhenStart = true;
	public bool isRunning = true;

	private DisplayManager displayManager;
	/// <summary>
	/// isTouch means some pointer was down last frame, touchKeepInside means a pointer is down and
	/// has not left the rect, and isClicked holds a click until IsClicked reads it.
	/// </summary>
	private bool isTouch;
	private bool touchKeepInside;
	private bool isClicked;
	private AudioSource mySFX;

	//
	// MonoBehaviour Functions
	//

	private void Awake() {
		pressCount = 0;
		releaseCount = 0;

		isRunning = true;

		isTouch = false;
		touchKeepInside = false;
		isClicked = false;
	}

	// Use this for initialization
	protected virtual void Start () 
	{
		if(activeWhenStart)
		{
			Activate();
			buttonImg.SetActive(true);
			
			if(pressedImg != null)
				pressedImg.SetActive(false);
		}
		else
		{
			Deactivate();
			buttonImg.SetActive(false);
			
			if(pressedImg != null)
				pressedImg.SetActive(false);
		}

		// Rotating the world scale lines x and y up with the screen when the image is turned, and
		// Abs drops any sign this gives. For example, a 90° turn about z swaps width and height.
		Vector3 scale = buttonImg.transform.rotation * buttonImg.transform.lossyScale;

		// width, height can be set in Editor
		float width 		= Mathf.Abs(scale.x * scaleFactor);
		float height 		= Mathf.Abs(scale.y * scaleFactor);
		
		// (x,y) = Left-Bottom
		Vector3 buttonPosition = buttonImg.transform.position - GUIRoot.instance.guiView.transform.position;

		float x				= buttonPosition.x - (width * 0.5f) - GUIRoot.instance.guiViewXOffset;
		// y + h/2 - h is the bottom edge, the same value as y - h/2.
		float y				= buttonPosition.y + (height * 0.5f) - height - GUIRoot.instance.guiViewYOffset;
		
		buttonRect			= new Rect(x, y, width, height);

		mySFX				= GUIRoot.instance.GetUISFXAudio();

		StartCoroutine(CheckLoop());
	}

	/// <summary>
	/// Awake sets isRunning, so only an enable that follows OnDisable gets through here. OnDisable
	/// clears isRunning, which ends CheckLoop at its next pass, so the loop is restarted here.
	/// </summary>
	void OnEnable() {

		// Has to be excluded at first Start
		if(!isRunning && GUIRoot.instance)
		{
			Vector3 scale = buttonImg.transform.rotation * buttonImg.transform.lossyScale;
			
			// width, height can be set in Editor
			float width 		= Mathf.Abs(scale.x * scaleFactor);
			float height 		= Mathf.Abs(scale.y * scaleFactor);
			
			// (x,y) = Left-Bottom
			float x				= buttonImg.transform.position.x - (width * 0.5f) - GUIRoot.instance.guiViewXOffset;
			float y				= buttonImg.transform.position.y + (height * 0.5f) - height - GUIRoot.instance.guiViewYOffset;
			
			buttonRect			= new Rect(x, y, width, height);
			
			
			buttonImg.SetActive(true);
			if(pressedImg != null)
				pressedImg.SetActive(false);

			mySFX				= GUIRoot.instance.GetUISFXAudio();
			StartCoroutine(CheckLoop());
		}
	}

	void OnDisable() {
		isRunning = false;
	}

	IEnumerator CheckLoop()
	{
		// Dropping an unmatched press lets the next PressButton count again.
		pressCount = releaseCount;

		isTouch = false;
		touchKeepInside = false;
		isClicked = false;
		pressed = false;

		isRunning = true;
		
		while(isRunning)
		{
			// While the game is paused and workingAtPasue is off, the button reads no input and
			// keeps its last images.
			if(workingAtPasue || GameManager.instance.IsRunning())
			{
				Vector3 scale = buttonImg.transform.rotation * buttonImg.transform.lossyScale;			
				buttonRect.width = Mathf.Abs(scale.x * scaleFactor);
				buttonRect.height = Mathf.Abs(scale.y * scaleFactor);
				buttonRect.x = buttonImg.transform.position.x - (buttonRect.width * 0.5f) - GUIRoot.instance.guiViewXOffset;
				buttonRect.y = buttonImg.transform.position.y - (buttonRect.height * 0.5f) - GUIRoot.instance.guiViewYOffset;

				CheckPress();

				// An inactive button hides both images but still reads input; IsPressed masks that
				// with isActive.
				if(isActive)
				{
					if(pressed) {
						buttonImg.SetActive(false);
						if(pressedImg != null)
							pressedImg.SetActive(true);
					}
					else {
						buttonImg.SetActive(true);
						if(pressedImg != null)
							pressedImg.SetActive(false);
					}
				}
				else
				{
					buttonImg.SetActive(false);
					if(pressedImg != null)
						pressedImg.SetActive(false);
				}
			}
			yield return null;
		}
	}

	//
	//	Override Button Functions
	//

	public override Rect GetButtonRect() {



		return buttonRect;
	}

	public override void PressButton()
	{
		pressed = true;
		// Counting in pairs keeps repeated calls from replaying the effects. With 3 presses and 3
		// releases, pressCount goes to 4; a second call then sees 4 against 3 and does nothing.
		if(pressCount == releaseCount) {
			pressCount++;
			if(GalaxySoccerWarsAndroidPlugIn.instance != null && pressVibrationTimeMilli > 0)
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(pressVibrationTimeMilli);

			if(clickOnSound && mySFX)
				mySFX.PlayOneShot(clickOnSound);
		}
	}

	public override void ReleaseButton()
	{
		pressed = false;

		// Release effects play only while a counted press is outstanding, so a release with no
		// press before it is silent.
		if(releaseCount < pressCount) {
			releaseCount++;
			if(GalaxySoccerWarsAndroidPlugIn.instance != null && releaseVibrationTimeMilli > 0)
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(releaseVibrationTimeMilli);

			if(clickOffSound && mySFX)
				mySFX.PlayOneShot(clickOffSound);
		}
	}

	private void CheckPress()
	{
		// A held key presses but never releases here; the release comes from the pointer branches
		// below once the key is up.
		if(Input.GetKey(assignedKey) || Input.GetKey(secondaryKey))
		{
			if(!pressed)
				PressButton();
			return;
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			int touchCount = Input.touchCount;
			if(touchCount > 0)
			{
				bool checkOutside = false;
				for(int i = 0; i < touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					inputPosition = touch.position;
					
					// The first touch inside the rect wins and ends the scan. inputPosition keeps
					// the last touch that was examined.
					if(buttonRect.Contains(touch.position))
					{
						if(!isTouch)
						{
							inputPosition = touch.position;
							touchKeepInside = true;
						}

						if(!isToggle && !pressed)
							PressButton();
						
						checkOutside = true;
						break;
					}
				}

				// outside
				if(!checkOutside)
				{
					touchKeepInside = false;
					if(!isToggle && pressed)
						ReleaseButton();
				}

				isTouch = true;
			}
			else
			{
				isTouch = false;

				// All touches lifted after one stayed inside, so a click is counted and a toggle
				// flips its state.
				if(touchKeepInside)
				{
					isClicked = true;
					
					if(clickSound && mySFX)
					mySFX.PlayOneShot(clickSound);
					
					clickCount++;
					
					if(isToggle)
					{
						if(!pressed)
							PressButton();
						else
							ReleaseButton();
					}
				}

				touchKeepInside = false;
				if(!isToggle && pressed)
					ReleaseButton();
			}
		}
		else
		{
			// Same rules as the touch branch, with the left mouse button as the single pointer.
			if (Input.GetMouseButton(0))
			{
				inputPosition = Input.mousePosition;
				
				if(buttonRect.Contains (Input.mousePosition))
				{
					if(!isTouch)
					touchKeepInside = true;

					if(!isToggle && !pressed)
						PressButton();
				}
				else
				{
					touchKeepInside = false;
					if(!isToggle && pressed)
						ReleaseButton();
				}
				isTouch = true;
			}
			else
			{
				isTouch = false;
				if(touchKeepInside)
				{
					isClicked = true;
					clickCount++;

					if(clickSound && mySFX)
					mySFX.PlayOneShot(clickSound);
					
					if(isToggle)
					{
						if(!pressed)
							PressButton();
						else
							ReleaseButton();
					}
				}
				
				touchKeepInside = false;
				if(!isToggle && pressed)
					ReleaseButton();
			}
		}
	}

	public virtual void Activate() {
		isActive = true;
	}

	public virtual void Deactivate() {
		isActive = false;
	}

	/// <summary>
	/// Reading the click clears it, so each click is reported once.
	/// </summary>
	public override bool IsClicked() {
		if(isClicked) {
			isClicked = false;
			return true;
		}
		else {
			return false;
		}
	}

	public override bool IsPressed() {
		return isActive && pressed;
	}

	public virtual bool IsActive() {
		return isActive;
	}
}
