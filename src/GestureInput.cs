/*
 * Turns mouse or touch input, sampled each fixed step, into one gesture per press: a hold (TOUCH),
 * a release (TOUCH_OFF) or a slide in one of four directions. Positions are kept as fractions of
 * the screen size, so start, current and end run from 0 to 1. FixedUpdate tracks the press,
 * SetInput records a gesture and starts a cooldown, and GetInput maps it to the shared InputState
 * and clears it, so each gesture is read once. It also tracks the spread of a two-finger touch and
 * can write its state to a debug text.
 */
using UnityEngine;

public class GestureInput : InputManager {

	public enum INPUT {
		NONE,
		TOUCH,
		TOUCH_OFF,
		SLIDE_UP,
		SLIDE_DOWN,
		SLIDE_LEFT,
		SLIDE_RIGHT
	}

	public GUIText debugText;
	public int screenWidth;
	public int screenHeight;
	public bool isTouching;
	
	public int multiTouch;

	public float slideMinX = 0.2f;    // 스크린 가로 사이즈 대비 비율
	public float slideMinY = 0.2f;
	public float slideMaxX = 0.1f;
	public float slideMaxY = 0.1f;
	public float touchMaxRadius = 0.1f;
	public float slideMinSpeed = 0.03f;
	public int touchMadeFrame = 2;
	public float minimumInputInterval = 0.1f;

	public int touchingCount;

	public Vector2 current;
	public Vector2 start;
	public Vector2 end;

	public float travelingDistance;
	public float touchDistance;
	public float touchingTime;
	public float touchInterval;

	public bool isFingerTouch;
	public bool twoFingerMode;
	public float twoFingerDistance;
	public float twoFingerStartDistance;
	public float twoFingerEndDistance;

	public bool touch;
	public bool slideUp;
	public bool slideDown;
	public bool slideLeft;
	public bool slideRight;

	public float intervalFromLastTocuh;

	public INPUT input;
	public int inputCount;
	public float moveAngle;				// 터치가 이동한 방향(라디안) 0 = 오른쪽, PI/2 = 위, PI = 왼쪽

	private float slidingSpeed;

	// input cool
	private bool inputMade;
	private bool touchInputMade;
	private bool slideInputMade;
	private float touchMadeCool;
	private float touchMadeTime;
	private Vector2 previous;

	private float inputCool;

	private static float QuarterPI = Mathf.PI * 0.25f;
	private static float NearPI = Mathf.PI * 0.75f;

	void Awake() {

		Initialize();

		isTouching = false;		
		twoFingerMode = false;
		isFingerTouch = false;
		slideInputMade = false;
		touchInputMade = false;
		inputMade = false;
		touchMadeCool = 0.0f;
		touchingCount = 0;
		touchingTime = 0.0f;
		touchInterval = 0.0f;
		intervalFromLastTocuh = 0.0f;
		travelingDistance = 0.0f;
		inputCount = 0;
		
		// One sixtieth of a second per frame, so the default of 2 frames gives about 0.033 seconds
		// a press must last before it can count as TOUCH.
		touchMadeTime = 0.01666667f * touchMadeFrame;

		screenWidth = Screen.width;
		screenHeight = Screen.height;

		inputCool = 0.0f;
	}
	
	void FixedUpdate() {
		// While the game is not running, any pending gesture is dropped so it is not read later.
		if (!GameManager.instance.IsRunning()) {

			if(input != INPUT.NONE) {
				ClearInputs();
			}

			return;
		}

		// After each SetInput the step is skipped until minimumInputInterval seconds run down; no
		// position, speed or release is tracked meanwhile.
		if (inputCool > 0) {
			inputCool -= Time.deltaTime;
			return;
		}

		multiTouch = Input.touchCount;
		isFingerTouch = Input.touchCount > 0;
		// With no fingers down, each held mouse button counts as one contact, so a mouse press
		// starts a touch just as a finger does.
		if(!isFingerTouch) {
			if(Input.GetMouseButton(0)) multiTouch++;
			if(Input.GetMouseButton(1)) multiTouch++;
			if(Input.GetMouseButton(2)) multiTouch++;
		}

		// touch started
		if (!isTouching) {

			intervalFromLastTocuh += Time.deltaTime;

			if(multiTouch > 0) {
				StartTouch();
			}
		}
		else {
			if(isFingerTouch) {
				current.x = Input.touches[0].position.x / Screen.width;
				current.y = Input.touches[0].position.y / Screen.height;
			}
			else {
				current.x = Input.mousePosition.x / Screen.width;
				current.y = Input.mousePosition.y / Screen.height;
			}
			
			Vector2 movingVector = current - start;
			touchingTime += Time.deltaTime;
			travelingDistance += movingVector.magnitude;
			touchDistance = movingVector.magnitude;

			touchMadeCool -= Time.deltaTime;
			// Speed is the move since the last step in screen fractions per second; previous is
			// updated at the end of every step.
			Vector2 speedV = current - previous;
			slidingSpeed = speedV.magnitude / Time.deltaTime;

			// Once a slide or release is recorded this block is skipped until StartTouch resets
			// the flags; TOUCH does not set inputMade, so a slide can still follow it in the same
			// press.
			if(!inputMade && !slideInputMade) {
				// TOUCH fires once the hold wait has passed while the pointer is almost still;
				// moving at slideMinSpeed or faster restarts the wait.
				if(!touchInputMade && touchMadeCool < 0) {
					if(slidingSpeed < slideMinSpeed) {
						SetInput(INPUT.TOUCH);
					}
					else {
						touchMadeCool = touchMadeTime;
					}
				}

				// Atan2 gives -PI to PI, so the absolute angle picks right (below PI/4) or left
				// (above 3PI/4), else the sign picks up or down. Example: a move of (0.1, 0.2) is
				// about 0.224 long, past the 0.1 radius, at about 1.107 radians, so SLIDE_UP.
				if(touchDistance > touchMaxRadius) {
					moveAngle = Mathf.Atan2(movingVector.y, movingVector.x);
					float absAngle = Mathf.Abs(moveAngle);
					if(absAngle < QuarterPI) {
						SetInput(INPUT.SLIDE_RIGHT);
					}
					else if(absAngle > NearPI) {
						SetInput(INPUT.SLIDE_LEFT);
					}
					else if(moveAngle > 0) {
						SetInput(INPUT.SLIDE_UP);
					}
					else {
						SetInput(INPUT.SLIDE_DOWN);
					}
				}

			}
			
			// All contacts are gone: the press ends, the gap timer restarts, and the release
			// counts as TOUCH_OFF only if no TOUCH or slide came during it.
			if(multiTouch == 0) {
				isTouching = false;
				intervalFromLastTocuh = 0.0f;

				if(Input.touchCount > 0) {
					Touch touch = Input.GetTouch(0);
					end.x = touch.position.x / Screen.width;
					end.y = touch.position.y / Screen.height;

				}
				else {
					end.x = Input.mousePosition.x / Screen.width;
					end.y = Input.mousePosition.y / Screen.height;
				}

				movingVector = end - start;

				if(!inputMade && !touchInputMade) {
					SetInput(INPUT.TOUCH_OFF);
				}
			}

			// With exactly two fingers, the first step stores their distance apart in screen
			// fractions as the start; later steps update the current distance.
			if(!twoFingerMode) {
				if(Input.touchCount == 2) {
					twoFingerMode = true;
					Touch touch0 = Input.GetTouch(0);
					Vector2 currentL = touch0.position;
					Touch touch1 = Input.GetTouch(1);
					movingVector = currentL - touch1.position;
					movingVector.x = movingVector.x / Screen.width;
					movingVector.y = movingVector.y / Screen.height;
					twoFingerStartDistance = movingVector.magnitude;
				}
			}
			else if(Input.touchCount == 2) {
				Touch touch0 = Input.GetTouch(0);
				Vector2 currentL = touch0.position;
				Touch touch1 = Input.GetTouch(1);
				movingVector = currentL - touch1.position;
				movingVector.x = movingVector.x / Screen.width;
				movingVector.y = movingVector.y / Screen.height;
				twoFingerDistance = movingVector.magnitude;
			}
		}

		// When the finger count stops being two, the last measured distance becomes the end
		// distance.
		if(twoFingerMode && Input.touchCount != 2) {
			twoFingerMode = false;
			twoFingerEndDistance = twoFingerDistance;
			twoFingerStartDistance = 0.0f;
		}

		if(debugText != null) {
			debugText.text = "Screen (" + screenWidth + ", " + screenHeight + ")\n";
			debugText.text += "Multi Touch = " + multiTouch + "\n";

			if(isTouching) {
				debugText.text += "Touching Now (" + current.x + ", " + current.y + ") \n";
				if(isFingerTouch) {
					debugText.text += "Finger Touch\n";
				}
				else {
					debugText.text += "Mouse Click\n";
				}
			}
			
			debugText.text += "Touch Start (" + start.x + ", " + start.y + ")\n";
			debugText.text += "Touch End (" + end.x + ", " + end.y + ")\n";
			debugText.text += "Touch Distance = " + touchDistance + "\n";
			debugText.text += "Touching Time = " + touchingTime + "\n";
			debugText.text += "Touch Interval = " + touchInterval + "\n";
			debugText.text += "Touching Count = " + touchingCount + "\n";
			
			if(twoFingerMode) {
				debugText.text += "Two Finger Touch\n";
				debugText.text += "Two Finger Distance = " + twoFingerDistance + "\n";
				debugText.text += "Two Finger Start Distance = " + twoFingerStartDistance + "\n";
				debugText.text += "Two Finger End Distance = " + twoFingerEndDistance + "\n";
			}
			
			debugText.text += "Sliding Speed = " + slidingSpeed + "\n";
			debugText.text += "Input = " + lastState + "\n";
			debugText.text += "Input Count = " + inputCount + "\n";
		}

		previous = current;
	}
	
	void StartTouch() {
		ClearInputs();
		isTouching = true;
		travelingDistance = 0.0f;
		touchingTime = 0.0f;
		touchInterval = intervalFromLastTocuh;
		if(Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			start.x = touch.position.x / Screen.width;
			start.y = touch.position.y / Screen.height;
		}
		else {
			start.x = Input.mousePosition.x / Screen.width;
			start.y = Input.mousePosition.y / Screen.height;
		}

		current = start;
		previous = start;
		touchMadeCool = touchMadeTime;
		slideInputMade = false;
		touchInputMade = false;
		inputMade = false;
		touchingCount++;
	}
	
	/// <summary>
	/// Slides and TOUCH_OFF set inputMade while TOUCH sets only touchInputMade, which decides what
	/// may still follow in the same press.
	/// </summary>
	void SetInput(INPUT state) {
		input = state;
		inputCount++;
		inputCool = minimumInputInterval;
		switch(state) {
		case INPUT.TOUCH_OFF:
			inputMade = true;
			touch = true;
			touchInputMade = true;
			break;
			
		case INPUT.TOUCH:
			touch = true;
			touchInputMade = true;
			break;
			
		case INPUT.SLIDE_UP:
			inputMade = true;
			slideInputMade = true;
			slideUp = true;
			break;
			
		case INPUT.SLIDE_DOWN:
			inputMade = true;
			slideInputMade = true;
			slideDown = true;
			break;
			
		case INPUT.SLIDE_LEFT:
			inputMade = true;
			slideInputMade = true;
			slideLeft = true;
			break;
			
		case INPUT.SLIDE_RIGHT:
			inputMade = true;
			slideInputMade = true;
			slideRight = true;
			break;
			
		default:
			
			break;
		}

		if(input != INPUT.NONE) Debug.Log(Time.timeSinceLevelLoad + " : " + inputCount + " : " + input);

	}
	
	public override void ClearInputs() {
		touch = false;
		slideLeft = false;
		slideRight = false;
		slideUp = false;
		slideDown = false;

		input = INPUT.NONE;
	}

	public override InputState GetInput() {
		// Left and right slides have no InputState and come out as NONE.
		switch(input) {
		case INPUT.TOUCH:
			currentState = InputState.TOUCH;
			break;
			
		case INPUT.TOUCH_OFF:
			currentState = InputState.TOUCH;
			break;
			
		case INPUT.SLIDE_UP:
			currentState = InputState.UP;
			break;
			
		case INPUT.SLIDE_DOWN:
			currentState = InputState.DOWN;
			break;
			
		default:
			currentState = InputState.NONE;
			break;
		}

		InputState retState = currentState;

		// Clearing here means a gesture is reported once; lastState keeps the last non-NONE result
		// for the debug text.
		ClearInputs();

		if(retState != InputState.NONE) {
			lastState = retState;
		}

		return retState;
	}
}
