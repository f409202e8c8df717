/*
 * Lets the user drag a handle sideways to set value between 0 and 1. A press within radius of the
 * handle's centre grabs it; while held, value follows the horizontal drag from where the press
 * began, and UpdateSlide clamps it, passes it to the gauge and moves the handle. Finger input is
 * read on Android and the left mouse button elsewhere; releasing a grab with the mouse plays
 * grabOffSound.
 */
using UnityEngine;

public class HUISlideBar : MonoBehaviour {

	public float radius = 30.0f;			// Pixel based radius	
	public HUISetUV endTip;
	public HUISetUV guageFill;
	public HUIGuageHorizontal guage;

	[Range(0.0f, 1.0f)]
	public float value;
	public AudioClip grabOffSound;

	private float fullWidth;	// mesh's world scale
	private Vector3 endTipPosition;
	private Vector3 endTipFullPosition;
	private bool touch;
	private bool grab;
	private Vector2 tipCenter;
	private Vector2 touchPosition;
	private Vector2 touchStartPosition;
	private float touchStartValue;
	private float distanceFromTip;
	private bool isInitialized;
	private AudioSource mySFX;

	private void Awake() {
		if(!endTip) {
			Debug.LogError(gameObject + " : HUISlideBar : endTip is null.");
		}
		if(!guageFill) {
			Debug.LogError(gameObject + " : HUISlideBar : guageFill is null.");
		}
		if(!guage) {
			Debug.LogError(gameObject + " : HUISlideBar : guage is null.");
		}

		touch = false;
		grab = false;
		isInitialized = false;
	}

	// Use this for initialization
	void Start () {
		// The handle's starting position marks value 1; lower values move it left by fullWidth
		// times (1 - value).
		fullWidth = guageFill.transform.lossyScale.x;
		
		endTipFullPosition = endTip.transform.position;
		Debug.Log("endTipFullPosition = " + endTipFullPosition);
		endTipPosition = endTipFullPosition;
		tipCenter = new Vector2();
		tipCenter.x = endTipPosition.x;
		tipCenter.y = endTipPosition.y;

		distanceFromTip = 0.0f;

		// Set before calling UpdateSlide, which does nothing until Start has run.
		isInitialized = true;
		mySFX = GUIRoot.instance.GetUISFXAudio();
		UpdateSlide();
	}
	
	// Update is called once per frame
	void Update () {
		if(Application.platform == RuntimePlatform.Android) {
			if(Input.touchCount > 0) {
				Touch t = Input.GetTouch(0);
	
				touchPosition = t.position;
				touchPosition.x += GUIRoot.instance.guiViewXOffset;
				touchPosition.y += GUIRoot.instance.guiViewYOffset;

				if(!touch) {
					touch = true;
					touchStartPosition = touchPosition;
					touchStartValue = value;
					distanceFromTip = Vector3.Distance(touchPosition, tipCenter);
					if(distanceFromTip < radius) {
						grab = true;
					}
					else {
						grab = false;
					}
				}
				else {	// Already touching
					if(grab) {
						// Example: with fullWidth 200, a press at value 0.5 dragged 50 units left
						// gives 0.5 - 50/200 = 0.25.
						float distance = touchStartPosition.x - touchPosition.x;
						value = touchStartValue - distance / fullWidth;
						UpdateSlide();
					}
				}
			}
			else {   // when touch is ended.
				touch = false;
				grab = false;
			}
		}
		else {
			if(Input.GetMouseButton(0)) {
				touchPosition = Input.mousePosition;
				touchPosition.x += GUIRoot.instance.guiViewXOffset;
				touchPosition.y += GUIRoot.instance.guiViewYOffset;

				if(!touch) {
					touch = true;
					touchStartPosition = touchPosition;
					touchStartValue = value;
					distanceFromTip = Vector3.Distance(touchPosition, tipCenter);
					if(distanceFromTip < radius) {
						grab = true;
					}
					else {
						grab = false;
					}
				}
				else {	// Already touching
					if(grab) {
						float distance = touchStartPosition.x - touchPosition.x;
						value = touchStartValue - distance / fullWidth;
						UpdateSlide();
					}
				}
			}
			else {   // when touch is ended.
				if(grab) {
					if(grabOffSound && mySFX) {
						mySFX.PlayOneShot(grabOffSound);
					}
				}
				touch = false;
				grab = false;
			}
		}
	}

	public void UpdateSlide() {
		if(!isInitialized) return;
		value = Mathf.Clamp(value, 0.0f, 1.0f);
		guage.SetAndUpdate(value);

		float invertValue = 1.0f - value;

		// Example: fullWidth 200 and value 0.25 put the handle 150 left of its full position;
		// tipCenter follows so the next grab test uses the new spot.
		endTipPosition.x = endTipFullPosition.x - (fullWidth * invertValue);
		endTip.transform.position = endTipPosition;
		
		tipCenter.x = endTipPosition.x;
		tipCenter.y = endTipPosition.y;
	}
}
