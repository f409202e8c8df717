using UnityEngine;


//-----------------------------------------------------------------------------
// Class definition
//-----------------------------------------------------------------------------


public class TouchButton : Button
{
	/// <summary>
	/// Rect is built once in Start from the image's screen-relative position and scale, so later
	/// moves or screen resizes are not picked up.
	/// </summary>
	public GUITexture buttonImg;
	public GUITexture pressedImg;

	public KeyCode assignedKey;
	public KeyCode secondaryKey;

	public float buttonXInPixel;
	public float buttonYInPixel;
	public float buttonWidthInPixel;
	public float buttonHeightInPixel;

	public Rect buttonRect;
	public Vector2 inputPosition;
	public int pressCount;
	public int releaseCount;

	// Use this for initialization
	public virtual void Start()
	{
		pressed = false;
		pressCount = 0;
		releaseCount = 0;

		// width, height can be set in Editor
		buttonWidthInPixel 		= buttonImg.transform.localScale.x * Screen.width;
		buttonHeightInPixel 	= buttonImg.transform.localScale.y * Screen.height;

		// localPosition is the centre, so half the size is subtracted to get the bottom-left
		// corner; e.g. x 0.5, scale 0.2 on an 800 px screen gives 320.
		buttonXInPixel			= buttonImg.transform.localPosition.x * Screen.width - buttonWidthInPixel * 0.5f;
		buttonYInPixel			= buttonImg.transform.localPosition.y * Screen.height - buttonHeightInPixel * 0.5f;

		buttonRect				= new Rect(buttonXInPixel, buttonYInPixel, buttonWidthInPixel, buttonHeightInPixel);

		ReleaseButton();
	}


	// Update is called once per frame
	public virtual void Update()
	{
		if(show)
		{
			buttonImg.gameObject.SetActive(true);
			pressedImg.gameObject.SetActive(true);
			buttonImg.enabled = true;
			pressedImg.enabled = true;
		}
		else
		{
			buttonImg.gameObject.SetActive(false);
			pressedImg.gameObject.SetActive(false);
			buttonImg.enabled = false;
			pressedImg.enabled = false;
			return;
		}

		// A held key wins over touch and mouse, and returning skips the pointer checks this frame.
		// Otherwise the button is released only where no pointer presses it, so a held press
		// counts once.
		if(Input.GetKey(assignedKey) || Input.GetKey(secondaryKey))
		{
			PressButton();
			return;
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			int touchCount = Input.touchCount;

			if(touchCount == 0)
			{
				ReleaseButton();
			}
			else
			{
				// Any touch inside the rect presses; with none inside, the button is released.
				bool touched = false;
				for(int i = 0; i < touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					inputPosition = touch.position;
					
					if(buttonRect.Contains(touch.position))
					{
						PressButton();
						touched = true;
					}
				}
				if(!touched)
					ReleaseButton();
			}
		}
		else
		{
			if (Input.GetMouseButton(0))
			{
				inputPosition = Input.mousePosition;

				if(buttonRect.Contains (Input.mousePosition))
				{
					PressButton();
				}
				else
					ReleaseButton();
			}
			else if(pressed)
			{
				ReleaseButton();
			}
		}
	}

	public override void PressButton()
	{
		pressed = true;

		if(show)
		{
			buttonImg.enabled = false;
			pressedImg.enabled = true;
			buttonImg.gameObject.SetActive(false);
			pressedImg.gameObject.SetActive(true);
		}

		// pressCount and releaseCount differ by at most one, so a held press counts once until
		// released.
		if(pressCount == releaseCount)
			pressCount++;
	}

	public override void ReleaseButton()
	{
		pressed = false;

		if(show)
		{
			buttonImg.enabled = true;
			pressedImg.enabled = false;
			buttonImg.gameObject.SetActive(true);
			pressedImg.gameObject.SetActive(false);
		}

		// A release only counts after a matching press, so repeated releases leave the counts
		// alone.
		if(releaseCount < pressCount) {
			releaseCount++;
		}
	}

	public void ClearCount()
	{
		pressCount = 0;
		releaseCount = 0;
	}

	public override Rect GetButtonRect() {
		return buttonRect;
	}
}
