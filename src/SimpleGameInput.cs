/*
 * Turns touch and mouse presses into one gesture per press: a swipe up, a swipe down, or a touch
 * made by holding still or by releasing. A coroutine samples input once per physics step while the
 * game is running. It normalises the position to 0..1 of the screen, skips presses inside the
 * ignore rectangles and records the gesture through SetInput. inputMade blocks further gestures
 * until StartTouch resets it, so only the first gesture of a press counts. GetInput hands the
 * state out once and then clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SimpleGameInput : InputManager
{
	public float touchMaxSpeed = 0.001f;
	public float slideMinSpeed = 0.02f;
	public float slideMinDistance = 0.05f;
	public int touchMakeFrame = 10;
	public int touchVibrationTimeMilli = 80;
	public Rect[] ignoreArea;
	public bool isTouching;
	public int multiTouch;
	public int inputCount;
	public int touchingCount;
	public Vector2 current;
	public Vector2 start;
	public Vector2 end;
	public Vector2 instantVelocity;
	public float distanceFromStart;
	public GameObject touchEffect;
    public Vector2 ignoreCheckInput;
	public bool ignore;
	int screenWidth;
	int screenHeight;
	bool inputMade;
	Vector2 previous;
	
	float touchMakeTime;
	float touchStayingTime;

	Vector3 effectPosition;
	
	void Awake()
	{
		Initialize();
		isTouching = false;
		inputMade = false;
		inputCount = 0;
		// 0.01666667 is one 60 fps frame, so a touchMakeFrame of 10 gives a hold time of about
		// 0.167 seconds.
		touchMakeTime = 0.01666667f * touchMakeFrame;
	}
	
	void Start()
	{
		if (this != instance) return;
		
		effectPosition = new Vector3(0, 0, 0);
		currentState = InputState.NONE;
		lastState = InputState.NONE;
		
		StartCoroutine(CheckTouch());
	}
	
	void ShowEffect()
	{
		// Normalised position times screen size gives pixels, and adding the GUI root offsets
		// moves the origin to the GUI camera's centre.
		effectPosition.x = current.x * Screen.width + GUIRoot.instance.guiViewXOffset;
		effectPosition.y = current.y * Screen.height + GUIRoot.instance.guiViewYOffset;
		GameObject effect = (GameObject)Instantiate(touchEffect, effectPosition, Quaternion.identity);
		effect.transform.parent = transform;
	}
	
	IEnumerator CheckTouch()
	{
        // 예정된 다음 스케쥴 시간까지 뒤에 오는 스크립트 실행을 연기
        // https://docs.unity3d.com/kr/2023.2/ScriptReference/WaitForFixedUpdate.html
		while (true)
		{
            // 플레이어의 게임 상태가 RUNNING이 아니라면, 터치 정보를 갱신하지 않고 터치 여부 = false / 인풋 상태 = NONE
			if (GameManager.instance.state != GameManager.GameState.GAMESTATE_RUNNING)
			{
				if (isTouching) StopTouch();
				currentState = InputState.NONE;
			}
            // RUNNING 일때는
			else
			{
				ignore = false;
				// multiTouch counts finger touches plus one for each held mouse button; zero means
				// the press has ended.
				multiTouch = Input.touchCount;
                // 처음 클릭이 일어났는가?
				bool isFingerTouch = Input.touchCount > 0;
                // 왼쪽, 오른쪽, 가운데 마우스 버튼이 눌렸는지 확인해줌.
				if (Input.GetMouseButton(0)) multiTouch += 1;
				if (Input.GetMouseButton(1)) multiTouch += 1;
				if (Input.GetMouseButton(2)) multiTouch += 1;
				
				if (multiTouch > 0)
				{
					int ignoreLength = ignoreArea.Length;
					if (isFingerTouch)
					{
						current.x = 0.0f;
						current.y = 0.0f;
						int touchCountLength = Input.touchCount;
						// A touch counts as soon as it lies outside any one rect. ignore stays
						// true only if every touch is inside every rect. The position is the
						// average of the touches that count.
						ignore = (ignoreLength > 0);
						if (ignore)
						{
							int counted = 0;
							for (int i = 0; i < touchCountLength; ++i)
							{
								for (int j = 0; j < ignoreLength; ++j)
								{
                                    ignoreCheckInput = Input.touches[i].position;
									if (ignoreArea[j].Contains(Input.touches[i].position) == false)
									{
										ignore = false;
										current.x += Input.touches[i].position.x;
										current.y += Input.touches[i].position.y;
										counted++;
										break;
									}
								}
							}
							if (counted > 0)
							{
								current.x /= counted;
								current.y /= counted;
							}
						}
						else
						{
							current.x += Input.touches[0].position.x;
							current.y += Input.touches[0].position.y;
						}
					}
					else
					{
						// For the mouse, lying inside any single rect is enough to ignore it.
						ignore = false;
						for (int i = 0; i < ignoreLength; ++i)
						{
	                        ignoreCheckInput = Input.mousePosition;
							if (ignoreArea[i].Contains(Input.mousePosition))
							{
								ignore = true;
							}
						}
						if (ignore == false)
						{
							current.x = Input.mousePosition.x;
							current.y = Input.mousePosition.y;
						}
					}
					// Pixel position divided by screen size: on a 1280-wide screen, x = 640
					// becomes 0.5.
					current.x = current.x / Screen.width;
					current.y = current.y / Screen.height;
				}
				
				if (ignore == false)
				{
                    // 스크린 터치 전이었다가, 스크린이 터치되었다면,
					if (isTouching == false)
					{
						if (multiTouch > 0)
						{
							StartTouch();
						}
					}
					else
					{
						Vector2 delta = current - previous;
						// Speed is in screen fractions per second. Moving 0.001 of the height in a
						// 0.02 s step gives 0.05, which is above slideMinSpeed 0.02, so once the
						// press is more than 0.05 from its start this reads as UP.
						instantVelocity = delta / Time.fixedDeltaTime;
						if (inputMade == false)
						{
							Vector2 deltaFromStart = current - start;
							distanceFromStart = deltaFromStart.magnitude;
							if (distanceFromStart > slideMinDistance)
							{
								if (instantVelocity.y > slideMinSpeed)
								{
                                    // 위로 스와이프해서 위로 쐇우
									SetInput(InputState.UP);
								}
								else if (instantVelocity.y < -slideMinSpeed)
								{
                                    // 아래로 스와이프해서 아래로 쐇우
									SetInput(InputState.DOWN);
								}
							}
							
							// Without a swipe, a press that stays below touchMaxSpeed for longer
							// than touchMakeTime makes a TOUCH, and any faster step restarts the
							// hold timer.
							if (inputMade == false)
							{
                                // 속도가 0 이다.
								if (instantVelocity.magnitude < touchMaxSpeed)
								{
                                    // 정지라면, 0이 되기 직전 시간을 저장해주고
									touchStayingTime += Time.fixedDeltaTime;
                                    // 0이 되기 직전시간이 길다면 입력(shoot)
									if (touchStayingTime > touchMakeTime)
									{
										SetInput(InputState.TOUCH);
									}
								}
								else
								{
									touchStayingTime = 0.0f;
								}
							}
						}
						
						if (multiTouch == 0)
						{
							StopTouch();
						}
					}
					// previous advances only on steps that are not ignored; when nothing is
					// pressed, current keeps its last value.
					previous = current;
				}
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Begins a press at current. It drops any unread gesture from an earlier press and resets the
	/// hold timer and inputMade. It vibrates only when touchVibrationTimeMilli is positive and the
	/// plug-in instance exists.
	/// </summary>
	void StartTouch()
	{
        // Punch in된 값 삭제
		ClearInputs();
		isTouching = true;
		touchStayingTime = 0.0f;
		start = current;
		previous = start;
		inputMade = false;
		touchingCount ++;
        // 진동(지글지글) -> 모바일
		if (touchVibrationTimeMilli > 0 && GalaxySoccerWarsAndroidPlugIn.instance != null)
		{
			GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(touchVibrationTimeMilli);
		}
		ShowEffect();
	}
	
	/// <summary>
	/// Ends a press and records its end position from the first touch or the mouse. A press that
	/// has made no gesture yet becomes a TOUCH, so a quick tap still registers.
	/// </summary>
	void StopTouch()
	{
		isTouching = false;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			
			end.x = touch.position.x / Screen.width;
    		end.y = touch.position.y / Screen.height;
		}
		else
		{
			end.x = Input.mousePosition.x / Screen.width;
    		end.y = Input.mousePosition.y / Screen.height;
		}
		
		if (inputMade == false)
		{
			SetInput(InputState.TOUCH);
		}
		
		ShowEffect();
	}
	
	// 인풋을 인풋 상태로 설정
	void SetInput(InputState inputState)
	{
		currentState = inputState;
		inputMade = true;
		inputCount ++;
	}
	
	// 편치값 전부 초기화
	public override void ClearInputs()
	{
		currentState = InputState.NONE;
	}

    // 객체에서 인풋한 값을 가져오기 위한 외부 액세스
	public override InputState GetInput()
	{
		// Reading consumes the state, so each gesture is returned once, and lastState keeps the
		// most recent non-NONE one.
		InputState result;
		result = currentState;
		ClearInputs();
		
		if (result != InputState.NONE)
		{
			lastState = result;
		}
        return result;
	}

	public void SetIgnoreArea(Rect rect, int index)
	{
		Debug.Log("SetIgnoreArea : " + rect + " @ " + index);
		// Growing the array copies the old rects, and any skipped slots hold default rects: length
		// 2 with index 4 gives length 5, with slots 2 and 3 empty.
		if (ignoreArea.Length <= index)
		{
			Rect[] temp = new Rect[index + 1];
			ignoreArea.CopyTo(temp, 0);
			ignoreArea = temp;
		}
		ignoreArea[index] = rect;
	}

	public void AddIgnoreArea(Rect rect)
	{
		Debug.Log("SetIgnoreArea : " + rect);
		Rect[] temp = new Rect[ignoreArea.Length + 1];
		ignoreArea.CopyTo(temp, 0);
		ignoreArea = temp;
		ignoreArea[ignoreArea.Length - 1] = rect;
	}

	public void ClearIgnoreArea()
	{
		Debug.Log("ClearIgnoreArea");
		// With no rects, finger input uses the first touch directly and the mouse is never
		// ignored.
		ignoreArea = new Rect[0];
	}

	
}
