/*
 * Drives a TransformWheel from arrow buttons, touch or mouse drags, and taps, once per physics
 * step while the game is running. A pending target index is handed to the wheel through
 * havingTarget and targetIndex. Otherwise the arrows set a target one step away, and a drag inside
 * touchArea changes the wheel's phase directly. On release, a short drag is treated as a tap that
 * raycasts for an item and picks the shorter way to centre it. A longer drag leaves the wheel
 * coasting at the averaged drag speed, slowed by resistance.
 */
using UnityEngine;

[RequireComponent(typeof(TransformWheel))]
public class WheelInputControl : MonoBehaviour
{
	public Rect touchArea;

	TransformWheel wheel;
	public bool isVertical = true;
	public bool updateToTargetIndex;
	public int defaultIndex;
	public int targetIndex;
	public float sensitivity = 0.001f;
	public float resistance = 1;
	public HUIButton leftArrow;
	public HUIButton rightArrow;
	public Camera currentCamera;
	public int centerIndex = 2;
	Vector3 previousPosition;
	public float maxSpeed = 10;
	float phaseSpeed;
	float previousPhase;
	bool isTouch;
	float touchingTime;
	float slideDistance;
	GameManager gameManager;
	float slideDelta;

	void Start()
	{
		wheel = GetComponent<TransformWheel>();
		phaseSpeed = 0.0f;
		previousPhase = 0;
		isTouch = false;
		touchingTime = 0.0f;
		slideDelta = 0.0f;
		slideDistance = 0.0f;
		gameManager = GameManager.instance;
		wheel.SetIndex(defaultIndex);
	}

	void FixedUpdate()
	{
		if (gameManager.IsRunning() == false) return;
		Touch touch = default(Touch);
		if (updateToTargetIndex)
		{
			wheel.havingTarget = true;
			wheel.targetIndex = targetIndex;
			// Targeting ends once the wheel reports the target as its current index.
			if (wheel.currentIndex == targetIndex)
			{
				updateToTargetIndex = false;
				wheel.havingTarget = false;
			}
		}
		else
		{
			if (null != leftArrow && leftArrow.IsClicked())
			{
				updateToTargetIndex = true;
				targetIndex = wheel.currentIndex + 1;
			}
			else if (null != rightArrow && rightArrow.IsClicked())
			{
				updateToTargetIndex = true;
				targetIndex = wheel.currentIndex - 1;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				wheel.grab = false;
				if (Input.touchCount > 0)
				{
					// The first touch inside touchArea grabs the wheel. isVertical selects the x
					// delta, otherwise y, scaled by ten times sensitivity.
					for (int i = 0; i < Input.touchCount; ++i)
					{
						touch = Input.GetTouch(i);
						if (touchArea.Contains(touch.position))
						{
							wheel.grab = true;
							break;
						}
					}
					if (wheel.grab)
					{
						if (isTouch == false)
						{
							// On the first grabbed step the wheel's speed is stopped and the start
							// point is stored; previousPosition is later used as the tap point.
							wheel.phaseSpeed = 0;
							previousPosition.x = touch.position.x;
							previousPosition.y = touch.position.y;
							previousPosition.z = 0;
						}
						
						if (isVertical)
						{
							wheel.phase += touch.deltaPosition.x * sensitivity * 10;
						}
						else
						{
							wheel.phase += touch.deltaPosition.y * sensitivity * 10;
						}
					}
				}
			}
			else
			{
				wheel.grab = false;
				if (Input.GetMouseButton(0) && touchArea.Contains(Input.mousePosition))
				{
					wheel.grab = true;
					if (isTouch == false)
					{
						wheel.phaseSpeed = 0;
						previousPosition.x = Input.mousePosition.x;
						previousPosition.y = Input.mousePosition.y;
						previousPosition.z = 0;
					}
					
					// previousPosition updates every step, and on the first grabbed step it equals
					// the mouse position, so that delta is zero.
					Vector3 delta = Input.mousePosition - previousPosition;
					if (isVertical)
					{
						wheel.phase += delta.x * sensitivity;
					}
					else
					{
						wheel.phase += delta.y * sensitivity;
					}					
				}	
				
				previousPosition = Input.mousePosition;
			}
			
			
			if (wheel.grab)
			{
				wheel.slip = false;
				touchingTime += Time.fixedDeltaTime;
				// phaseSpeed averages the signed phase change over touchingTime, while
				// slideDistance sums the absolute change. The averaging window restarts whenever
				// wheel.phaseSpeed is under 0.1 in magnitude.
				float delta = wheel.phase - previousPhase;
				slideDelta += delta;
				slideDistance += Mathf.Abs(delta);
				phaseSpeed = slideDelta / touchingTime;
				if (Mathf.Abs(wheel.phaseSpeed) < 0.1f)
				{
					touchingTime = 0;
					slideDelta = 0;
				}
				isTouch = true;
			}
			else // touch not having, phase speed calculation
			{
				if (isTouch)
				{
					wheel.slip = true;
					isTouch = false;
					Debug.Log("touchingTime = " + touchingTime + ", slideDistance = " + slideDistance);
					// A release after less than 0.15 of total phase movement counts as a tap and
					// cancels any fling.
					if (slideDistance < .15f)
					{
						phaseSpeed = 0;
						Ray ray = currentCamera.ScreenPointToRay(previousPosition);//unity3d.com/support/documentation/ScriptReference/Camera.ScreenPointToRay.html
						Debug.Log("ray = " + ray);
						RaycastHit hit = new RaycastHit();
						if (Physics.Raycast(ray, out hit))
						{
							Debug.Log("TAG = " + hit.collider.gameObject.tag + " / " + hit.collider.gameObject);
							if (hit.collider.gameObject.CompareTag("Player"))
							{
								updateToTargetIndex = true;
								int count = wheel.transforms.Length;
								for (int i = 0; i < count; ++i)
								{
									if (hit.transform == wheel.transforms[i])
									{
										// Maps the centred slot to an item index in 0..count-1. C#
										// % keeps the sign, so negative results get count added:
										// centre 2, index 4 and count 5 give -2, then 3.
										int currentSelect = centerIndex - wheel.currentIndex;
										int currentSelectCannonical = currentSelect % wheel.transforms.Length;
										if (currentSelectCannonical < 0) currentSelectCannonical += wheel.transforms.Length;
										int targetSelectCannonical = i;
										
										Debug.Log("currentSelectCannonical = " + currentSelectCannonical + " / " + targetSelectCannonical);
										if (targetSelectCannonical != currentSelectCannonical)
										{
											// The move goes the shorter way round. With count 5
											// and current slot 0, item 4 would be 4 steps, more
											// than half, so targetIndex becomes currentIndex + 1.
											if (targetSelectCannonical > currentSelectCannonical)
											{
												
												if (count < 2 * (targetSelectCannonical - currentSelectCannonical))
												{
													targetIndex = wheel.currentIndex + (currentSelectCannonical + count - targetSelectCannonical);
												}
												else
												{
													targetIndex = wheel.currentIndex - (targetSelectCannonical - currentSelectCannonical);
												}
											}
											else
											{
												if (count < 2 * (currentSelectCannonical - targetSelectCannonical))
												{
													targetIndex = wheel.currentIndex - (targetSelectCannonical + count - currentSelectCannonical);
												}
												else
												{
													targetIndex = wheel.currentIndex + (currentSelectCannonical - targetSelectCannonical);
												}
											}
										}
										else
										{
											targetIndex = wheel.currentIndex;
										}
										break;
									}
								}
							}
						}
					}	
				}
				// These reset on every step without a grab, so each press measures from zero.
				touchingTime = 0;
				slideDistance = 0;
			}
			previousPhase = wheel.phase;
			
			if (wheel.grab == false)
			{
				// Coasting clamps speed to maxSpeed, then reduces it by resistance times speed
				// times the step without crossing zero: resistance 1 and a 0.02 s step take 5 to
				// 4.9. The slip flag clears once speed drops below 0.3.
				phaseSpeed = Mathf.Clamp(phaseSpeed, -maxSpeed, maxSpeed);
				wheel.phase += phaseSpeed * Time.fixedDeltaTime;
				if (phaseSpeed > 0)
				{
					phaseSpeed -= Mathf.Clamp(resistance * phaseSpeed * Time.fixedDeltaTime, 0, phaseSpeed);
				}
				else
				{
					phaseSpeed -= Mathf.Clamp(resistance * phaseSpeed * Time.fixedDeltaTime, phaseSpeed, 0);
				}
				if (Mathf.Abs(phaseSpeed) < .3f)
				{
					wheel.slip = false;
				}
			}
		}
	}
	
	public void StartInput()
	{
		enabled = true;
		// Phase is set to the current index so the wheel starts aligned on an item.
		wheel.phase = wheel.currentIndex;
		wheel.UpdateTransforms();
		wheel.enabled = true;
	}
	
	public void StopInput()
	{
		enabled = false;
		phaseSpeed = 0.0f;
		previousPhase = 0;
		isTouch = false;
		touchingTime = 0.0f;
		slideDistance = 0.0f;
		wheel.grab = false;
		wheel.slip = false;
		// Phase and the wheel's previousPhase both snap to the current index, which leaves the
		// wheel at rest on that item.
		wheel.phase = wheel.currentIndex;
		wheel.previousPhase = wheel.phase;
		wheel.UpdateTransforms();
		wheel.enabled = false;
	}
}
