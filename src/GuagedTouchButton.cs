/*
 * Touch button that works only while its gauge is full. Below full, Update keeps it released and
 * redraws a cover texture every refreshCoolTime seconds. The cover has the gauge image's size, and
 * its uncovered wedge grows clockwise with the gauge. OnGUI draws that cover over the button.
 */
using UnityEngine;


//-----------------------------------------------------------------------------
// Class definition
//-----------------------------------------------------------------------------


public class GuagedTouchButton : TouchButton
{
	public float guage = 1f;
	public float refreshCoolTime = 0.15f;
	public Texture2D guagingImg;
	public Rect guageRect;
	public Color coverColor;

	Texture2D coverTexture;
	Color tmpCoverColor;
	float twoPi;
	int coverCenterX;
	int coverCenterY;
	int coverWidth;
	int coverHeight;
	float angle;
	float coolTime;

	// Use this for initialization
	public override void Start()
	{
		base.Start();

		guageRect = buttonRect;
		// The base rect counts y up from the bottom of the screen and GUI drawing counts down from
		// the top, so y is flipped here.
		guageRect.y = Screen.height - buttonRect.y - buttonRect.height;

		coolTime = refreshCoolTime;
		
		coverWidth = guagingImg.width;
		coverHeight = guagingImg.height;

		coverCenterX = coverWidth / 2;
		coverCenterY = coverHeight / 2;
		
		coverTexture = new Texture2D(guagingImg.width, guagingImg.height);
		coverTexture.filterMode = FilterMode.Bilinear;
		coverTexture.wrapMode = TextureWrapMode.Clamp;

		twoPi = Mathf.PI * 2f;

		FillClockWise(1f);

		tmpCoverColor = coverColor;
	}
	
	// Update is called once per frame
	public override void Update()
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

		guage = Mathf.Clamp(guage, 0f, 1f);

		if(guage >= 1f)
		{
			base.Update();
			return;
		}

		else
		{
			// 무조건 release
			pressed = false;
			buttonImg.enabled = false;
			pressedImg.enabled = false;
			buttonImg.gameObject.SetActive(false);
			pressedImg.gameObject.SetActive(true);
			pressedImg.guiTexture.enabled = true;

			// coolTime starts at refreshCoolTime, so the first frame below full redraws the cover
			// at once.
			if(coolTime >= refreshCoolTime)
			{
				coolTime = 0f;
				FillClockWise(guage);
			}
			else
			{
				coolTime += Time.deltaTime;
			}
		}
	}

	void OnGUI()
	{
		if(show && !pressed && guage < 1f)
			GUI.DrawTexture(guageRect, coverTexture);
	}
	
	void FillClockWise(float guage)
	{
		Vector2 dir = new Vector2(0f, 1f);
		
		for(int y = 0; y < coverHeight; y++) {
			for(int x = 0; x < coverWidth; x++) {
				dir.x = x - coverCenterX;
				dir.y = y - coverCenterY;
				dir.Normalize();
				
				// Angle is measured clockwise from straight up and shifted into 0 to 2π. Pixels
				// below guage·2π are cleared, so for guage 0.25 the quarter from 12 to 3 o'clock
				// shows the button and the rest is covered.
				angle = -Mathf.Atan2(dir.y, dir.x) + Mathf.PI * 0.5f;
				if(angle < 0)
					angle += twoPi;
				
				if(angle < guage * twoPi) {
					coverTexture.SetPixel(x, y, Color.clear);
				}
				else {
					float tmp = guagingImg.GetPixel(x, y).a;

					tmpCoverColor = coverColor;
					// Cover pixels take coverColor but stay transparent where the gauge image is
					// fully transparent, so the cover keeps the image's shape.
					if(tmp <= 0f)
						tmpCoverColor.a = 0f;

					coverTexture.SetPixel(x, y, tmpCoverColor);
				}
			}
		}
		coverTexture.Apply();
	}
}
