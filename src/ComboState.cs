/*
 * Runs one node of a player's combo tree. Each node plays a frame range of the player's animation,
 * takes real or automatic input inside a frame window, and grades it as an impact, a pass or a
 * fail. It then hands control to the chosen child node or to defaultNext. Start turns frame
 * settings into times, registers root nodes and starts the first node through FirstAction.
 * ChangeStateTo resets and disables the current node and calls ActionCombo on the target, which
 * enables it so Update can advance time, set the animation time by hand and check input or shoot.
 * In network play the local user sends each step as an RPC keyed by stateID.
 */
using UnityEngine;
using System.Collections;

public class ComboState : MonoBehaviour {
	/// <summary>
	/// Fewest frames a super pose window may span. Start moves superPoseStartFrame back until the
	/// window is at least this wide.
	/// </summary>
	private const int minSuperPoseFrameInterval = 6;

	public PlayerInfo player;
	/// <summary>
	/// Node entered when this node reaches endFrame without a successful input. If it is null, this
	/// node just resets and stops.
	/// </summary>
	public ComboState defaultNext;
	/// <summary>
	/// Outgoing edges, each pairing an input with a child node. CheckInput uses the first entry
	/// whose input matches.
	/// </summary>
	public ChildrenNode[] nodes;

	public bool shadowTrace = false;
	public bool superPose = false;
	public int superPoseStartFrame = 0;
	public int superPoseEndFrame = 0;
	public float superPoseAnimationSpeed = 0;

	public Transform superPoserEffectPosition;

	/// <summary>
	/// Split-screen choice applied in ActionCombo. Its switch acts on SHOW_BOTH and
	/// SHOW_USER_SIDE_ONLY, and any other value leaves the split as it is.
	/// </summary>
	public enum ViewState {
		SHOW_BOTH,
		SHOW_USER_SIDE_ONLY,
		SHOW_LEFT_SIDE,
		SHOW_RIGHT_SIDE,
	}
	public ViewState splitState = ViewState.SHOW_BOTH;

	public float cameraWorkSpeed = 2.0f;
	/// <summary>
	/// ActionCombo uses this camera for a left-side player, or for either side when
	/// stateRightCameraView is null. Otherwise it uses stateRightCameraView, and the chosen one is
	/// stored in cameraView.
	/// </summary>
	public Camera stateCameraView;
	public Camera cameraView;
	public Camera stateRightCameraView;
	/// <summary>
	/// When set, the camera view is forced on both players and the CameraManager, and it is
	/// unlocked or cleared again when this node leaves.
	/// </summary>
	public bool cameraWorkLock = false;
	public static float defaultIgnoreTime = 0.1f;

	/// <summary>
	/// Root nodes register with the combo system, move impactFrame to the middle of their frame
	/// range and move on as soon as an input succeeds. They never time out, fail or drop the ball.
	/// </summary>
	public bool isRootNode = false;
	public bool isComboNode = true;
	public bool isShoot = false;
	public bool isCounterable = true;

	/// <summary>
	/// Frame at which a shooting node fires. Start raises it to startFrame when it is lower.
	/// </summary>
	public int shootingFrame;
	public float shootSpeed = 15.0f;
	public float shootDamage = 10.0f;
	public float impactShootDamage = 0;
	/// <summary>
	/// Exponent applied to the previous node's input accuracy in Shoot, so a higher value rewards
	/// only near-perfect timing.
	/// </summary>
	public float impactShootSteepness = 3.0f;
	public bool randomBounce = false;
	public GameObject shootEffect;
	public GameObject specificBallPrefab;

	public float playSpeed = 1.0f;
	public float slowMotionSpeed = 0.4f;
	public bool animationBlending = true;

	public AnimationClip comboAnimation;
	public AnimationClip pairBallAnimation;

	/// <summary>
	/// Frame fields are counted in frames of GlobalDictionary.frameInterval seconds. Start converts
	/// them into the matching time fields below.
	/// </summary>
	public int startFrame;
	public int endFrame;
	public int slowMotionFrame;
	/// <summary>
	/// Inclusive frame window in which CheckInput accepts input. A zero inputFrameMax is replaced
	/// by endFrame in Start.
	/// </summary>
	public int inputFrameMin;
	public int inputFrameMax;
	public int impactFrame;
	/// <summary>
	/// Input within fewer than this many frames of impactFrame counts as an impact. With the
	/// default 2 and impactFrame 10, frames 9, 10 and 11 qualify.
	/// </summary>
	public int impactDuration = 2;
	public int transitionStartFrame;

	/// <summary>
	/// Frames after startFrame before a stray input counts as a fail. This keeps a touch that
	/// carries over from the previous node from failing the new one.
	/// </summary>
	public int checkStartFrame = 5;	
	public bool failCheck = true;
	public bool timeOutCheck = true;

	public InputManager.InputState inputState = InputManager.InputState.NONE;

	public int currentFrame = 0;
	public int inputSelected = -1;
	/// <summary>
	/// Seconds played since startFrame. This is relative time: the animation time is
	/// animationStartTime + currentTime.
	/// </summary>
	public float currentTime = 0;
	public float impactTime;
	public float animationStartTime;
	public float animationEndTime;
	public float transitionTime;

	public bool inputNow;
	public bool inputMade;
	public bool inputSuccess;
	public bool isImpact;
	public bool inputFail;
	public bool timedOut;

	[System.NonSerialized]
	public int level;
	[System.NonSerialized]
	public int depth;
	[System.NonSerialized]
	public int stateID;

	/// <summary>
	/// Vibration durations in int so they can be edited in the inspector. Awake copies each array
	/// into the long[] pattern the Vibrate calls take.
	/// </summary>
	public int[] inputSuccessVibration = new int[]{100};
	public int[] inputFailVibration = new int[]{1000};
	public int[] shootVibration = new int[]{300};

	private long[] inputSuccessVibrationPattern;
	private long[] inputFailVibrationPattern;
	private long[] shootVibrationPattern;

	public AudioClip ballTouchSound;
	public AudioClip shootingSound;

	private string nodeName;
	private bool isShadowStarted = false;
	private BallController myBall;
	private ComboSystem comboSystem;
	private float inputAccuracy;
	private GameManager gameManager;
	private InPlayManager inplay;
	private Animation myAnimation;
	private string animationName;
	private bool shootDone = false;
	private float previousTime;
	private float shootingTime;
	private bool haveInput;
	private bool isShowingSuperPoseEffect = false;
	private GameObject superPoseEffect;
	private ComboState nextState;
	private bool havingPairBall = false;
	private string ballAnimationName;
	private GlobalEffectBank effectBank;
	private bool isBallTouchEffectShown = false;
	private GlobalSoundBank soundBank;
	/// <summary>
	/// Frame from which auto combo mode simulates input. ActionCombo picks it at random between
	/// startFrame and impactFrame inclusive.
	/// </summary>
	private int autoComboActiveFrame;

	/// <summary>
	/// Index of the child that one-way mode expects. It is drawn at random in Start and again after
	/// each match, and is 0 when nodes is empty.
	/// </summary>
	public int oneWayComboSelectedNode = 0;

	/// <summary>
	/// Resets runtime flags and prepares vibration patterns before Start. player must be assigned,
	/// because comboSystem is read from it here.
	/// </summary>
	void Awake() {
		currentFrame = 0;
		inputSelected = -1;
		currentTime = 0;
		inputNow = false;
		inputMade = false;
		inputSuccess = false;
		inputFail = false;
		timedOut = false;
		isBallTouchEffectShown = false;

		nodeName = gameObject.name;


		inputSuccessVibrationPattern = new long[inputSuccessVibration.Length];
		inputFailVibrationPattern = new long[inputFailVibration.Length];
		shootVibrationPattern = new long[shootVibration.Length];
		inputSuccessVibration.CopyTo(inputSuccessVibrationPattern, 0);
		inputFailVibration.CopyTo(inputFailVibrationPattern, 0);
		shootVibration.CopyTo(shootVibrationPattern, 0);

		if(player == null) {
			Debug.LogError(nodeName + " : player = null");
		}

		if(comboAnimation == null) {
			Debug.LogWarning(nodeName + "@" + player+ " : comboAnimation = null");
		}

		comboSystem = player.comboSystem;

		// Name under which the paired ball clip is added to the ball's Animation, made unique per
		// node by the GameObject name.
		ballAnimationName = "Ball_" + nodeName;

	}

	// Use this for initialization
	IEnumerator Start () {

		gameManager = GameManager.instance;
		effectBank = GlobalEffectBank.instance;
		soundBank = GlobalSoundBank.instance;
		inplay = InPlayManager.instance;

		if(player.isOneWayMode) {
			oneWayComboSelectedNode = Random.Range(0, nodes.Length);
		}

		myAnimation = player.animationBody;
		if(comboAnimation != null) {
			animationName = comboAnimation.name;
			// The clip is added only when the body's Animation has no state under that name. Nodes
			// sharing a clip therefore reuse one state.
			if(!myAnimation[animationName]) {
				myAnimation.AddClip(comboAnimation, animationName);
			}
		}

		myBall = player.myBall;
		if(pairBallAnimation != null) {
			havingPairBall = true;
			myBall.animation.AddClip(pairBallAnimation, ballAnimationName);
		}

		// Derives endFrame from the clip length when it is left at zero. With a 1.0 s clip and a
		// 0.05 s frame interval this gives 20 + 1 = 21.
		if(endFrame == 0 && comboAnimation != null) {
			endFrame = (int)(myAnimation[animationName].length / GlobalDictionary.frameInterval) + 1;
		}

		if(inputFrameMax == 0) {
			inputFrameMax = endFrame;
		}

		if(impactFrame < startFrame) {
			impactFrame = startFrame;
		}
		if(shootingFrame < startFrame) {
			shootingFrame = startFrame;
		}

		// A transition frame below startFrame means none was set, so the transition waits until
		// endFrame.
		if(transitionStartFrame < startFrame) {
			transitionStartFrame = endFrame;
		}

		// Sets a floor on the super pose speed so time still moves forward during the pose window.
		if(superPoseAnimationSpeed < 0.035f) {
			superPoseAnimationSpeed = 0.035f;
		}

		impactTime = impactFrame * GlobalDictionary.frameInterval;
		animationStartTime = startFrame * GlobalDictionary.frameInterval;
		animationEndTime = endFrame * GlobalDictionary.frameInterval;
		shootingTime = shootingFrame * GlobalDictionary.frameInterval;
		transitionTime = transitionStartFrame * GlobalDictionary.frameInterval;

		// Widens a short super pose window by moving its start back. With start 10 and end 13 the
		// span of 3 is below 6, so start becomes 7.
		if(superPose) {
			int deltaSuperPose = superPoseEndFrame - superPoseStartFrame;
			if(deltaSuperPose < minSuperPoseFrameInterval) {
				superPoseStartFrame = superPoseEndFrame - minSuperPoseFrameInterval;
			}
			superPoseStartTime = superPoseStartFrame * GlobalDictionary.frameInterval;
		} else {
			superPoseStartTime = 0;
		}

		InitValues();

		// Nodes stay idle until ActionCombo enables them, so Update does not run for nodes that
		// are not current.
		enabled = false;

		if(isRootNode) {
			comboSystem.RegisterRoot(this);
			impactFrame = (startFrame + endFrame) / 2;

			// A root node starts the combo itself only when the combo system has no initial state.
			// Otherwise the node set as initialState starts it below.
			if(!comboSystem.initialState) {
				StartCoroutine(FirstAction());
			}
		}

		if(comboSystem.initialState == this) {
			StartCoroutine(FirstAction());
		}

		yield return null;

		superPoseEffect = player.GetSuperPoseEffect();
	}

	/// <summary>
	/// Waits one frame, then, in play, waits until both network players are ready and both sides
	/// exist, before entering this node.
	/// </summary>
	IEnumerator FirstAction() {
		enabled = false;
		yield return null;

		if(player.isInPlay) {
			if(gameManager.isNetworkPlay) {
				while(inplay.networkPlayerReadyCount < 2) {
					yield return null;
				}
			}

			while(inplay.leftPlayer == null || inplay.rightPlayer == null) {
				yield return null;
			}
		}

		ChangeStateTo(this);
	}

	/// <summary>
	/// Drives the current node each frame. It reads or simulates input, advances currentTime at
	/// normal, slow-motion or super pose speed, and sets the animation time by hand. It then either
	/// shoots or checks input, and finally moves to the next state once an input succeeds or
	/// endFrame is reached.
	/// </summary>
	void Update () {
		if(myAnimation == null) {
			Debug.LogError(nodeName + " : myAnimation is null");
			return;
		}

		AnimationState comboAnimState = null;

		if(comboAnimation) {
			comboAnimState = myAnimation[animationName];
			if(comboAnimState == null) {
				return;
			}
		}
		if(!gameManager.IsRunning()) {
			return;
		}
		// Only the local user reads touch input, and only while the game is playing. Other copies
		// have their input cleared, so remote nodes act only through RPCs.
		if(player.isLocalUser && inplay.isGamePlaying) {
			if(player.inputManager != null) {
				inputState = player.inputManager.GetInput();
			}
			if(inputState != InputManager.InputState.NONE) {
				haveInput = true;
				
				if(!inputNow) {
					if(soundBank.soundTouchInput) {
						player.sfxPlayer.PlaySFX(soundBank.soundTouchInput);
					}
				}
				else if (soundBank.soundComboInput) {
					player.sfxPlayer.PlaySFX(soundBank.soundComboInput);
				}
				
			} else {
				haveInput = false;
			}
		} else {
			inputState = InputManager.InputState.NONE;
			haveInput = false;
		}

		// Auto combo mode fakes an input once the input window is open and autoComboActiveFrame is
		// reached. It uses the one-way child or a random child's input.
		if(inputNow && !inputMade && autoComboActiveFrame <= currentFrame && player.autoComboMode) {
			haveInput = true;

			if(player.isOneWayMode) {
				if(oneWayComboSelectedNode >= 0 && oneWayComboSelectedNode < nodes.Length) {
					inputState = nodes[oneWayComboSelectedNode].input;
				}
			} else if(nodes.Length > 0) {
				inputState = nodes[Random.Range(0, nodes.Length)].input;
			}
		}
		// inputNow is cleared every frame and set again by CheckInput while the window is open.
		// The input sounds above therefore tell a touch inside the window from one outside it.
		inputNow = false;
		comboSystem.inputNow = false;

		float deltaTime = GameManager.time - previousTime;
		previousTime = GameManager.time;

		
		// During the super pose window, as long as no input has been made, time runs at
		// superPoseAnimationSpeed and the shared effect is attached at superPoserEffectPosition.
		if(superPose && !	inputMade
			 && superPoseStartFrame <= currentFrame && currentFrame <= superPoseEndFrame) {
			isSuperPoseDone = true;
			currentTime += deltaTime * superPoseAnimationSpeed * playSpeed;

			if(superPoseEffect && superPoserEffectPosition) {
				superPoseEffect.transform.parent = superPoserEffectPosition.transform;
				superPoseEffect.transform.localPosition = Vector3.zero;
				superPoseEffect.transform.localRotation = Quaternion.identity;
				superPoseEffect.SetActive(true);
				isShowingSuperPoseEffect = true;
			}
		}else {
			if(isShowingSuperPoseEffect) {
				isShowingSuperPoseEffect = false;
				superPoseEffect.SetActive(false);
			}

			if(slowMotionFrame > 0 && currentFrame < slowMotionFrame) {
				currentTime += deltaTime * slowMotionSpeed * playSpeed;

				// The first time currentTime passes superPoseStartTime, it snaps back to that
				// value and the pose is marked as reached, so it happens once per entry.
				if(superPose && !isSuperPoseDone && currentTime > superPoseStartTime) {
					currentTime = superPoseStartTime;
					isSuperPoseDone = true;
				}

				// Starts the shadow once when slow motion begins, lasting for the rest of the
				// animation.
				if(!isShadowStarted) {
					isShadowStarted = true;
					if(player.animationShadow) {
						player.animationShadow.duration = animationEndTime - animationStartTime - currentTime;
						player.animationShadow.StartShadow();
					}
				}
			}else {
				currentTime += deltaTime * playSpeed;

				if(superPose && !isSuperPoseDone && currentTime > superPoseStartTime) {
					currentTime = superPoseStartTime;
					isSuperPoseDone = true;
				}
			}
		}

		// The animation plays at speed 0, which InitValues and ActionCombo set. Play only keeps
		// the state active while its time is set below.
		if(!myAnimation.isPlaying) {
			myAnimation.Play();
			if(havingPairBall) {
				myBall.animation.Play();
			}
		}

		// Turns elapsed time into an absolute frame. With currentTime 0.5, a 0.05 s interval and
		// startFrame 4 this gives 10 + 4 = 14.
		currentFrame = (int)(currentTime / GlobalDictionary.frameInterval) + startFrame;		

		if(isShoot) {
			if(!shootDone) {
				if(currentFrame >= shootingFrame || currentFrame >= endFrame) {
					// Pins time at the shooting pose, so the animation holds there while the node
					// waits for its transition.
					currentTime = shootingTime - animationStartTime;
					if(gameManager.isNetworkPlay) {
						if(player.isLocalUser) {
							Shoot();
						}
					}else {
						Shoot();
					}
				}
			}
		} else {
			// Input is checked only until one is made and only while the ball is ready.
			if(!inputMade) {
				if(myBall && myBall.isReady) {
					CheckInput();
				}
			}
		}

		if(comboAnimation) {
			comboAnimState.time = animationStartTime + currentTime;
		}

		// A remote copy in network play stops here, so only the local side decides transitions,
		// fails and timeouts and sends them as RPCs.
		if(gameManager.isNetworkPlay && !player.isLocalUser) {
			return;
		}

		if(inputMade) {
			if(inputSuccess) {
				if(!isShoot) {
					if(!isBallTouchEffectShown) {
						// On success the touch effect and sound happen once, on reaching
						// impactFrame. The random combo effect is left out when the input was an
						// impact.
						if(currentFrame >= impactFrame) {
							isBallTouchEffectShown = true;

							if(!isImpact) {
								if(effectBank.effectBallCombo.Length > 0) {
									Instantiate(effectBank.effectBallCombo[Random.Range(0, effectBank.effectBallCombo.Length)], myBall.transform.position, Quaternion.identity);
								}
							}
	
							if(player.sfxPlayer && ballTouchSound) {
								player.sfxPlayer.PlaySFX(ballTouchSound);
							}
						}
					}
				}

				// Moves to the child chosen by CheckInput at the transition frame or at endFrame,
				// or at once for a root node.
				if(currentFrame >= transitionStartFrame
				   || currentFrame >= endFrame || isRootNode) {
					ChangeStateTo(nextState);
				}
			} else {
				// A made input that did not succeed means a fail. The node still waits for
				// endFrame before it drops the ball and leaves.
				if(currentFrame >= endFrame) {

					// Reports a timeout only for a non-root, non-shooting combo node with children
					// that has not already failed.
					if(timeOutCheck && isComboNode && !isRootNode && !isShoot) {
						if(!inputFail) {
							if(nodes.Length > 0) {
								timedOut = true;
								ComboTimeOut();
							}

						}
					}

					if(nodes.Length > 0 && isComboNode && !isRootNode && !isShoot && failCheck) {
						inputFail = true;
					}

					if(myBall) {
						if(failCheck || timeOutCheck) {
							if(!isShoot && isComboNode && !isRootNode) {
								myBall.SetFreeFallMode(randomBounce);
							}
						}
					}

					if(defaultNext) {
						ChangeStateTo(defaultNext);
					} else {
						InitValues();
						enabled = false;
						if(cameraWorkLock) {
							if(player.isLocalUser) {
								player.cameraControl.Clear();
							} else {
								gameManager.GetTheOther(player).cameraControl.Clear();
							}

							CameraManager.instance.Clear();
						}
					}
				}
			}
		} else {

			// No input was made by endFrame. This repeats the timeout, fail, free-fall and exit
			// steps of the failed-input branch.
			if(currentFrame >= endFrame) {
				if(timeOutCheck && isComboNode && !isRootNode && !isShoot && !inputFail) {
					if(nodes.Length > 0) {
						timedOut = true;
						ComboTimeOut();
					}
				}

				if(nodes.Length > 0 && isComboNode && !isRootNode && !isShoot && failCheck) {
					inputFail = true;
				}

				if(myBall) {
					if(failCheck || timeOutCheck) {
						if(!isShoot && isComboNode && !isRootNode) {
							myBall.SetFreeFallMode(randomBounce);
						}
					}
				}

				if(defaultNext) {
					ChangeStateTo(defaultNext);
				} else {
					InitValues();

					enabled = false;

					if(cameraWorkLock) {
						if(player.isLocalUser) {
							player.cameraControl.Clear();
						} else {
							gameManager.GetTheOther(player).cameraControl.Clear();
						}

						CameraManager.instance.Clear();
					}
				}
			}
		}
	}

	float superPoseStartTime;
	bool isSuperPoseDone = false;

	/// <summary>
	/// Clears per-visit state back to the start of the node. It is called from Start, from
	/// ChangeStateTo on the node being left, and when a node ends with no defaultNext.
	/// </summary>
	void InitValues() {
		nextState = null;		
		isSuperPoseDone = false;
		inputMade = false;
		isImpact = false;
		inputSuccess = false;
		inputFail = false;
		timedOut = false;
		haveInput = false;
		inputState = InputManager.InputState.NONE;
		shootDone = false;
		isShadowStarted = false;
		inputNow = false;
		comboSystem.inputNow = false;
		isBallTouchEffectShown = false;

		inputSelected = -1;
		currentTime = 0;

		if(myAnimation && comboAnimation) {
			// Speed 0 stops the clip from advancing by itself, because Update sets its time each
			// frame.
			myAnimation[animationName].speed = 0;
		}

		if(superPoseEffect) {
			superPoseEffect.SetActive(false);
			isShowingSuperPoseEffect = false;
		}

		currentFrame = startFrame;
	}

	/// <summary>
	/// Adds one empty child entry by copying nodes into an array one longer, and returns the new
	/// entry so the caller can fill it.
	/// </summary>
	public ChildrenNode AddChild() {
		int num = nodes.Length;
		ChildrenNode[] newNodes = new ChildrenNode[num+1];
		for(int i = 0; i < num; i++) {
			newNodes[i] = nodes[i];
		}
		newNodes[num] = new ChildrenNode();
		nodes = newNodes;
		return nodes[num];
	}

	[System.Serializable]
	public class ChildrenNode {
		public ComboState childNode;
		public InputManager.InputState input;
	}

	/// <summary>
	/// Enters this node: it enables Update, records the combo system's current state, picks the
	/// auto-input frame, sets the camera and split view, and restarts the body and ball animations
	/// at animationStartTime and speed 0.
	/// </summary>
	void ActionCombo() {
		// In fever the ball is made ready on each node entry. A root node ends fever.
		if(player.isFever) {
			player.myBall.MakeItReady();
		}

		if(isRootNode) {
			player.isFever = false;
		}

		enabled = true;

		inputAccuracy = 0;
		// Resets the time base so the first Update's delta does not include time spent before this
		// node was entered.
		previousTime = GameManager.time;
		
		comboSystem.SetCurrentState(this);

		if(player.autoComboMode) {
			autoComboActiveFrame = Random.Range(startFrame, impactFrame + 1);
		}

		// Picks the left camera for a left-side player or when no right camera is set, and the
		// right camera otherwise.
		if(player.stand == PlayerInfo.PlayerStand.LEFT_SIDE || stateRightCameraView == null) {
			cameraView = stateCameraView;
		} else {
			cameraView = stateRightCameraView;
		}

		if(player.isInPlay && cameraView != null) {
			if(cameraWorkLock) {
				player.cameraControl.SetView(cameraView, cameraWorkSpeed, true, player);	
				gameManager.GetTheOther(player).cameraControl.SetView(cameraView, cameraWorkSpeed, true, player);	
			} else {
				player.cameraControl.SetView(cameraView, cameraWorkSpeed, false, player);
			}

			if(CameraManager.instance) {
				switch(splitState) {
				case ViewState.SHOW_BOTH:
					if(player.isLocalUser) {
						CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_BOTH, cameraWorkSpeed, cameraWorkLock, player);
					} else if(cameraWorkLock) {
						CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_BOTH, cameraWorkSpeed, true, player);
					}
					break;
				case ViewState.SHOW_USER_SIDE_ONLY:
					if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE) {
						if(player.isLocalUser) {
							CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_LEFT, cameraWorkSpeed, cameraWorkLock, player);
						} else if(cameraWorkLock) {
							CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_LEFT, cameraWorkSpeed, true, player);
						}
					} else {
						if(player.isLocalUser) {
							CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_RIGHT, cameraWorkSpeed, cameraWorkLock, player);
						} else if(cameraWorkLock) {
							CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_RIGHT, cameraWorkSpeed, true, player);
						}
					}
					break;
				}
			}
		}
		
		if(comboAnimation) {
			myAnimation.clip = myAnimation[animationName].clip;
			myAnimation.Stop();
			if(animationBlending) {
				myAnimation.CrossFade(animationName);
			} else {
				myAnimation.Play(animationName);
			}
		}	
		// Sample applies the current pose at once instead of waiting for the next animation
		// update.
		myAnimation.Sample();

		if(havingPairBall) {	
			myBall.PlayAniamtion(ballAnimationName, animationBlending, this);
		}

		// Time and speed are set after Play or CrossFade so the clip starts exactly at startFrame
		// and is then driven only by Update.
		if(comboAnimation) {
			myAnimation[animationName].time = animationStartTime;
			myAnimation[animationName].speed = 0;
		}

		if(havingPairBall) {
			myBall.animation[ballAnimationName].time = animationStartTime;
			myBall.animation[ballAnimationName].speed = 0;
		}

		if(shadowTrace) {
			if(player.animationShadow) {
				// The shadow lasts from the node's start to its transition time and follows the
				// animation.
				player.animationShadow.showLifeTime = transitionTime - animationStartTime;
				player.animationShadow.synchAnimation = true;
				player.animationShadow.StartShadow();
			}
		}
	}

	/// <summary>
	/// Leaves this node for newState and does nothing for null. The local user in network play
	/// sends the target's stateID as a buffered RPC. This node is then reset and disabled, camera
	/// locks are released, and newState is entered last through ActionCombo.
	/// </summary>
	public void ChangeStateTo(ComboState newState) {
		if(newState == null) {
			return;
		}
		if(inplay && inplay.isGamePlaying && gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("ChangeStateTo", RPCMode.OthersBuffered, new object[]{newState.stateID});
		}

		enabled = false;
		InitValues();

		if(superPoseEffect) {
			superPoseEffect.SetActive(false);
			isShowingSuperPoseEffect = false;
		}
		// Passes on this node's combo system so the target reports to the same one.
		newState.comboSystem = comboSystem;

		if(player.isInPlay && cameraView != null && cameraWorkLock) {
			player.cameraControl.Unlock(player);	
			gameManager.GetTheOther(player).cameraControl.Unlock(player);	
			CameraManager.instance.Unlock(player);
		}
		
		newState.ActionCombo();
	}

	/// <summary>
	/// Records the child that Update switches to after a successful input.
	/// </summary>
	public void SetNextState(ComboState newState) {
		nextState = newState;
	}

	/// <summary>
	/// Inside the inclusive input window it marks input as open and grades a matching input. An
	/// input outside the window, or a non-matching one inside it, fails once checkStartFrame frames
	/// have passed.
	/// </summary>
	public void CheckInput() {
		if(inputFrameMin <= currentFrame && currentFrame <= inputFrameMax) {
			inputNow = true;
			comboSystem.inputNow = true;

			if(haveInput) {
				if(player.isOneWayMode) {
					if(nodes.Length > 0 && inputState == nodes[oneWayComboSelectedNode].input) {
						
						if(player.autoComboMode && player.isLocalUser) {
							if(!inputNow) {
								if(soundBank.soundTouchInput) {
									player.sfxPlayer.PlaySFX(soundBank.soundTouchInput);
								}
							}
							else if (soundBank.soundComboInput) {
								player.sfxPlayer.PlaySFX(soundBank.soundComboInput);
							}
						}


						// Accuracy is the share of the way from the start to impactTime. With
						// impact 0.5 s after the start, input at 0.4 s gives 0.8, while input
						// after impact goes over 1 and becomes 0. When impact is at or before the
						// start, accuracy is 1.
						float deltaTime = impactTime - animationStartTime;
		
						if(deltaTime <= 0) {
							inputAccuracy = 1;
						} else {
							inputAccuracy = currentTime / deltaTime;
						}
		
						if(inputAccuracy > 1.0f) {
							inputAccuracy = 0;
						}
		
						int deltaFrame = Mathf.Abs(currentFrame - impactFrame);
						if(deltaFrame < impactDuration
							|| isRootNode) {
							ComboImpact(oneWayComboSelectedNode);
						} else {
							ComboPass(oneWayComboSelectedNode);
						}
						// inputSelected was set by ComboImpact or ComboPass just above, so this
						// picks the matched child.
						SetNextState(nodes[inputSelected].childNode);

						if(player.isOneWayMode) {
							oneWayComboSelectedNode = Random.Range(0, nodes.Length);
						}
					}
				} else {
					// Takes the first child whose input matches and stops.
					for(int i = 0, num = nodes.Length; i < num; ++i) {
						if(inputState == nodes[i].input) {
							
							if(player.autoComboMode && player.isLocalUser) {
								if(!inputNow) {
									if(soundBank.soundTouchInput) {
										player.sfxPlayer.PlaySFX(soundBank.soundTouchInput);
									}
								}
								else if (soundBank.soundComboInput) {
									player.sfxPlayer.PlaySFX(soundBank.soundComboInput);
								}
							}
		
							
							float deltaTime = impactTime - animationStartTime;
			
							if(deltaTime <= 0) {
								inputAccuracy = 1;
							} else {
								inputAccuracy = currentTime / deltaTime;
							}
			
							if(inputAccuracy > 1.0f) {
								inputAccuracy = 0;
							}
		
							int deltaFrame = Mathf.Abs(currentFrame - impactFrame);
							if(deltaFrame < impactDuration
								|| isRootNode) {
								ComboImpact(i);
							} else {
								ComboPass(i);
							}
							SetNextState(nodes[inputSelected].childNode);

							break;
						}
					}
				}
			}
		}

		// A fail needs input after the grace period: either outside the window, or inside it
		// without a match. After a success inputMade stops Update from calling this again.
		if(failCheck && haveInput && checkStartFrame <= (currentFrame - startFrame)) {
			if(inputNow) {
				if(!inputSuccess) {
					ComboFail();
				}
			} else {
				ComboFail();
			}
		}
	}

	/// <summary>
	/// Marks the input as made and failed and clears the combo count. A user player also gets the
	/// fail sound, vibration when local, and a Bad reaction.
	/// </summary>
	public void ComboFail() {
		if(gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("ComboFail", RPCMode.Others, new object[]{stateID});
		}
		Debug.Log("Miss INPUT : " + inputState +" at " + currentFrame + " in " + nodeName);

		player.ComboCountClear();

		inputMade = true;
		inputFail = true;

		if(player.isUser) {
			if(soundBank.soundComboFail) {
				player.sfxPlayer.PlaySFX(soundBank.soundComboFail);
			}

			if(player.isLocal) {
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(inputFailVibrationPattern, -1);
			}

			if(player.hitReactionUI) {
				player.hitReactionUI.Bad();
			}

		
		}
	}

	/// <summary>
	/// Grades an input that matched but missed the impact range. It records the child index, raises
	/// combo and score, adds normal fever, and gives a Good reaction.
	/// </summary>
	public void ComboPass(int index) {
		if(gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("ComboPass", RPCMode.Others, new object[]{stateID, index});
		}

		inputMade = true;
		inputSuccess = true;
		inputSelected = index;

		player.ComboUp();
		player.ScoreUp(GlobalDictionary.SCORE_COMBO_NORMAL);

		if(gameManager.isNetworkPlay) {
			if(player.isLocal) {
				// In network play fever is raised through an RPC to all peers, sent only by the
				// local copy, so it is applied once on each side.
				player.networkView.RPC("FeverUp", RPCMode.AllBuffered, new object[]{GlobalDictionary.FEVER_NORMAL});
			}
		} else {
			player.FeverUp(GlobalDictionary.FEVER_NORMAL);
		}

		if(player.isUser) {
			if(player.isLocal) {
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(inputSuccessVibrationPattern, -1);
			}

			if(player.hitReactionUI) {
				player.hitReactionUI.Good();
			}
		}
	}

	/// <summary>
	/// Grades an input on the impact frame range. It gives impact score and fever, counts an impact
	/// and shows a Perfect reaction. Update also skips the random combo effect for it.
	/// </summary>
	public void ComboImpact(int index) {
		if(gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("ComboImpact", RPCMode.Others, new object[]{stateID, index});
		}

		player.ComboUp();

		inputMade = true;
		inputSuccess = true;
		inputSelected = index;

		isImpact = true;

		player.ScoreUp(GlobalDictionary.SCORE_COMBO_IMPACT);
		if(gameManager.isNetworkPlay) {
			if(player.isLocal) {
				player.networkView.RPC("FeverUp", RPCMode.AllBuffered, new object[]{GlobalDictionary.FEVER_IMPACT});
			}
		} else {
			player.FeverUp(GlobalDictionary.FEVER_IMPACT);
		}
		player.ImpactCountUp();


		if(player.isUser) {
			if(player.isLocal) {
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(inputSuccessVibrationPattern, -1);
			}

			if(player.hitReactionUI) {
				player.hitReactionUI.Perfect();
			}
		}
	}

	/// <summary>
	/// Reports a missed input window. It clears the combo count and gives fail feedback without
	/// setting inputFail itself.
	/// </summary>
	public void ComboTimeOut() {
		if(gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("ComboTimeOut", RPCMode.Others, new object[]{stateID});
		}
		Debug.Log("TIMED OUT at " + currentFrame + " in " + nodeName);

		player.ComboCountClear();

		if(player.isUser) {
			if(soundBank.soundComboFail) {
				player.sfxPlayer.PlaySFX(soundBank.soundComboFail);
			}

			if(player.isLocal) {
				GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(inputFailVibrationPattern, -1);
			}

			if(player.hitReactionUI) {
				player.hitReactionUI.Bad();
			}		
		}
	}

	/// <summary>
	/// Fires the ball at the other player's ship, once per visit through shootDone. Damage grows
	/// with the previous node's accuracy, the bonus depends on combo depth, and the effects depend
	/// on fever.
	/// </summary>
	public void Shoot() {
		if(gameManager.isNetworkPlay && player.isLocalUser) {
			player.networkView.RPC("Shoot", RPCMode.OthersBuffered, new object[]{stateID});
		}
		shootDone = true;

		if(shootingSound) {
			player.sfxPlayer.PlaySFX(shootingSound);
		}

		// A shot that cannot be countered uses up the player's fever.
		if(!isCounterable) {
			if(gameManager.isNetworkPlay) {
				if(player.isLocal) {
					player.networkView.RPC("ConsumeFever", RPCMode.AllBuffered);
				}
			} else {
				player.ConsumeFever();
			}
		}

		
		// Nodes with depth below 7 get the under-7 bonus and deeper nodes the over-7 bonus.
		if(depth < 7) {
			player.ScoreUp(GlobalDictionary.SCORE_COMBO_BONUS_7_UNDER);
			if(gameManager.isNetworkPlay) {
				if(player.isLocal) {
					player.networkView.RPC("FeverUp", RPCMode.AllBuffered, new object[]{GlobalDictionary.FEVER_COMBO_BONUS_7_UNDER});
				}
			} else {
				player.FeverUp(GlobalDictionary.FEVER_COMBO_BONUS_7_UNDER);
			}
		} else {
			player.ScoreUp(GlobalDictionary.SCORE_COMBO_BONUS_7_OVER);
			if(gameManager.isNetworkPlay) {
				if(player.isLocal) {
					player.networkView.RPC("FeverUp", RPCMode.AllBuffered, new object[]{GlobalDictionary.FEVER_COMBO_BONUS_7_OVER});
				}
			} else {
				player.FeverUp(GlobalDictionary.FEVER_COMBO_BONUS_7_OVER);
			}
		}
		
		if(havingPairBall) {	
			myBall.StopAniamtion();
		}

		float impactAccuracy = 0;
		float prevAccuracy = 0;
		if(comboSystem.previousState) {
			prevAccuracy = comboSystem.previousState.inputAccuracy;
			// Extra damage is impactShootDamage × accuracy^steepness. Accuracy 0.8 with steepness
			// 3 gives 0.512, so 20 extra damage becomes 10.24.
			if(impactShootDamage > 0) {
				impactAccuracy = Mathf.Pow(prevAccuracy, impactShootSteepness);
			}
		}

		float extraDamage = impactShootDamage * impactAccuracy;

		Debug.Log("Shoot : Extra Damage = " + extraDamage + " by accuracy = " + prevAccuracy + " at " + gameObject);

		if(player.isFever) {
			GameObject ball;
			if(specificBallPrefab) {
				// In fever the ball is always fired with counterable false, whatever isCounterable
				// says.
				ball = myBall.Shoot(specificBallPrefab, gameManager.GetTheOther(player).mySpaceShip.transform, shootSpeed, shootDamage + extraDamage, depth, false);
			} else {
				ball = myBall.Shoot(gameManager.GetTheOther(player).mySpaceShip.transform, shootSpeed, shootDamage + extraDamage, depth, false);
			}
			if(effectBank.effectBallFeverShoot) {
				Instantiate(effectBank.effectBallFeverShoot, ball.transform.position, Quaternion.identity);
			}
			if(ball && effectBank.effectBallFeverFly) {
				GameObject flyEffect = (GameObject)Instantiate(effectBank.effectBallFeverFly, ball.transform.position, Quaternion.identity);
				flyEffect.transform.parent = ball.transform;
			}
			
		} else {
			GameObject ball;
			if(specificBallPrefab) {
				ball = myBall.Shoot(specificBallPrefab, gameManager.GetTheOther(player).mySpaceShip.transform, shootSpeed, shootDamage + extraDamage, depth, isCounterable);
			} else {
				ball = myBall.Shoot(gameManager.GetTheOther(player).mySpaceShip.transform, shootSpeed, shootDamage + extraDamage, depth, isCounterable);
			}
			if(shootEffect) {
				Instantiate(shootEffect, ball.transform.position, Quaternion.identity);
			}
			if(ball && effectBank.effectBallFly) {
				GameObject flyEffect = (GameObject)Instantiate(effectBank.effectBallFly, ball.transform.position, Quaternion.identity);
				flyEffect.transform.parent = ball.transform;
			}
		}
		if(player.isLocalUser) {
			if(player.cameraShake) {
				player.cameraShake.ShakeX();
			}
			GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(shootVibrationPattern, -1);
		}
	}

	/// <summary>
	/// Returns the input of the first edge leading to state, or NONE when no edge does.
	/// </summary>
	public InputManager.InputState FindInput(ComboState state) {
		for(int i = 0, num = nodes.Length; i < num; ++i) {
			if(nodes[i].childNode == state) {
				return nodes[i].input;
			}
		}

		return InputManager.InputState.NONE;
	}
}
