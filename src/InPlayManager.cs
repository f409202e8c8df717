/*
 * Runs one match scene: it spawns the two players, plays a ready/go intro, counts the match clock
 * down, picks a winner and then hands off to the result scene. There is one live instance per
 * scene, kept in a static field. In network play, ReadyGo uses buffered RPC counters as a
 * handshake. Both peers announce themselves, each spawns its own side, and the server sends the go
 * signal once both players exist. The server owns the countdown and pushes it to the other peer.
 * Both peers also exchange game time, which gives the ping shown on screen and the bad-network
 * popup.
 */
using UnityEngine;
using System.Collections;

public class InPlayManager : MonoBehaviour{
	public static InPlayManager instance = null;
	void Awake () {
		goToNetworkPlay = false;
		networkPlayerReadyCount = 0;
		// A duplicate destroys its own object, and Start returns early for it, so only the first
		// instance drives the match.
		if(instance == null){
			instance = this;
		}else{
			Destroy(gameObject);
		}			
		// GameManager.time is a static clock shared by the scene, so it starts from zero on each
		// load.
		GameManager.time = 0f;
		previousGameTime = 0f;
		// About 1/30 s, so GameTimeSynch sends the game time roughly thirty times a second.
		networkSynchTime = 0.03333334f;
	}
	public bool isGamePlaying;
	public GUIText pingText;
	public TimerControl timer;
	public TransformSwitch gameOver;
	public TransformSwitch youWin;
	public TransformSwitch youLose;
	public enum PlayResultState{
		DRAW,
		YOUWIN,
		YOULOSE
	}
	public float playStartTime;
	public float playingTime;
	public float readyTime = 1f;
	public TransformSwitch ready;
	public float goTime = 1f;
	public TransformSwitch go;
	public HUIGuageHorizontal leftEnergyGuage;
	public HUIGuageHorizontal leftFeverGuageBar;
	public HitReactionUI leftHitReactionUI;
	public GUIText leftScore;
	public HUIButton counterButtonLeft;
	public HUIButton defenseButtonLeft;
	public PhotoSlot leftPlayerPhoto;
	public NameTagSlot leftPlayerNameTag;
	public ComboCountUI comboCountLeft;
	public HUIGuageHorizontal rightEnergyGuage;
	public HUIGuageHorizontal rightFeverGuageBar;
	public HitReactionUI rightHitReactionUI;
	public GUIText rightScore;
	public HUIButton counterButtonRight;
	public HUIButton defenseButtonRight;
	public PhotoSlot rightPlayerPhoto;
	public NameTagSlot rightPlayerNameTag;
	public ComboCountUI comboCountRight;
	public AudioSource sfx;
	/// <summary>
	/// Seconds left, taken off once per game-time second. The match ends only when this drops below
	/// zero. From 90, the 90th tick reaches 0 and the 91st tick reaches -1 and ends the game, so 0
	/// shows for a full second.
	/// </summary>
	public int playTimeRemain = 90;
	public bool isGameTimeCountGoing = true;
	public Transform leftPlayerPosition;
	public Transform rightPlayerPosition;
	public GameObject[] playerPrefab;

	public GameObject leftPlayerObj;
	public GameObject rightPlayerObj;
	public PlayerInfo leftPlayer;
	public PlayerInfo rightPlayer;
	GameManager gameManager;

	/// <summary>
	/// These are counted by AllBuffered RPCs, so each peer's call is counted on every peer,
	/// including the sender. A count of 2 means both peers have called.
	/// </summary>
	public int inPlayManagerReadyCount;
	public int networkPlayerReadyCount;
	public bool goToNetworkPlay;


	float previousGameTime;
	float networkSynchTime;
	/// <summary>
	/// Milliseconds. Each 0.1 s poll above this adds 0.1 to overPingTime, and the network is
	/// flagged bad once that total passes overPingTimeLimit.
	/// </summary>
	int maxPing = 750;
	float overPingTime;
	float overPingTimeLimit = 0.5f;
	bool badNetworkActivated = false;
	void Start(){
		if(this != instance) return;
		// Disabling the component does not stop the coroutines started below; they keep driving
		// the match.
		enabled = false;
		badNetworkActivated = false;
		isGameTimeCountGoing = true;
		isGamePlaying = false;
		playingTime = 0f;		
		// Static fields survive scene reloads, so BallAttack's shared state is reset at match
		// start.
		BallAttack.InitStaticValues();
		if(timer){			
			timer.SetSeconds(playTimeRemain);
		}		
		gameManager = GameManager.instance;
		gameManager.SetTimeSpeedDefault();
		SoundManager.instance.SetSFXAudio(BackgroundGameSound.InPlay, sfx);
		// Clears the win flags so a result from an earlier match cannot carry over.
		gameManager.leftPlayerResult.isWon = false;
		gameManager.rightPlayerResult.isWon = false;
		
		counterButtonLeft.clickOnSound = GlobalSoundBank.instance.soundCounterInput;
		counterButtonRight.clickOnSound = GlobalSoundBank.instance.soundCounterInput;

		// Offline, both players are created at once. In network play, spawning waits for the
		// handshake in ReadyGo.
		if(!gameManager.isNetworkPlay){
			SpawnPlayer();

			// In the single-play scene, the side not held by the local player gets autoComboMode.
			if(Application.loadedLevel == GlobalDictionary.SinglePlayLoadLevel){
				if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.RIGHT_SIDE){
					rightPlayer.autoComboMode= false;
					leftPlayer.autoComboMode = true;
				}else{
					rightPlayer.autoComboMode= true;
					leftPlayer.autoComboMode = false;
				}
			}
		}
	
		StartCoroutine(ReadyGo());

		if(gameManager.isNetworkPlay){
			StartCoroutine(GameTimeSynch());
		}
		if(pingText){
			pingText.text = string.Empty;
			if(!gameManager.isNetworkPlay){
				pingText.enabled = false;
			}
		}

		GlobalEffectBank.instance.PreLoadEffect();
	}

	/// <summary>
	/// Both peers run this loop. The receiving side is handled by SynchGameTime.
	/// </summary>
	IEnumerator GameTimeSynch(){
		while(true){
			networkView.RPC("SynchGameTime", RPCMode.Others, GameManager.time);
			yield return new WaitForSeconds(networkSynchTime);
		}
	}

	void OnDestroy(){
		// Only the registered instance clears the static field, so a destroyed duplicate cannot
		// null the live one. It also hides the popup it may have raised.
		if(instance == this){
			instance = null;
			if(badNetworkActivated){
				GUIRoot.instance.HidePopUp();
			}
		}
	}

	IEnumerator ReadyGo(){
		if(gameManager.isNetworkPlay){
			// Each peer waits until both peers' InPlayManagerReady calls are counted. Only then
			// does it spawn its own side.
			networkView.RPC("InPlayManagerReady", RPCMode.AllBuffered);
			while(inPlayManagerReadyCount < 2){
				yield return new WaitForSeconds(0.1f);
			}
			SpawnPlayer();
			networkView.RPC("NetworkPlayerReady", RPCMode.AllBuffered);
			if(Network.isServer){
				// The server also waits for both player objects, which RegisterLeftPlayer and
				// RegisterRightPlayer set. This keeps play from starting before both sides exist
				// on the server.
				while(networkPlayerReadyCount != 2 || !leftPlayerObj || !rightPlayerObj){
					yield return new WaitForSeconds(0.1f);
				}
				networkView.RPC("GoToNetworkPlay", RPCMode.AllBuffered);
			}
			// Every peer, the server included, holds here until the GoToNetworkPlay RPC sets the
			// flag.
			while(!goToNetworkPlay){
				yield return new WaitForSeconds(0.032f);
			}
		}
		// Polls once a frame until GameManager leaves the loading state. The intro then runs once
		// and breaks out.
		while(true){

			Debug.Log("GSW : GameState = " + GameManager.instance.state); 
			if(GameManager.instance.state != GameManager.GameState.GAMESTATE_LOADING){
				Debug.Log("GSW : WAIT FOR READY"); 
				yield return new WaitForSeconds(readyTime);
				Debug.Log("GSW : READY OFF"); 
				ready.Off();
				Debug.Log("GSW : GO GAME"); 
				gameManager.GoGame();
				Destroy(ready.gameObject, ready.speed);
				Debug.Log("GSW : GO ON"); 
				go.On();
				yield return new WaitForSeconds(go.speed);

				Debug.Log("GSW : START");
				// Match time is counted from here on the shared clock; playingTime is measured
				// against it.
				playStartTime = GameManager.time;
				isGamePlaying = true;
				if(GlobalSoundBank.instance.soundStart){
					sfx.PlayOneShot(GlobalSoundBank.instance.soundStart);
				}

				// In network play only the server runs the countdown. The other peer gets it
				// through SynchRemainingTime. Both peers track ping.
				if(gameManager.isNetworkPlay){
					if(Network.isServer){
						StartCoroutine(PlayingTimer());				
					}
					StartCoroutine(PingUpdate());
				}else{
					StartCoroutine(PlayingTimer());
				}
				yield return new WaitForSeconds(goTime);
				Debug.Log("GSW : GO OFF");
				go.Off();
				Destroy(go.gameObject, go.speed);
				break;
			}
			yield return null;			
		}
	}

	
	IEnumerator PingUpdate () {
		bool badNetwork = false;
		while(true){
			if(pingText){
				// The time since previousGameTime was last set by SynchGameTime, in milliseconds.
				// For example, a last update 0.8 s ago gives 800, which is over 750 and adds to
				// overPingTime.
				int delta = (int)((GameManager.time - previousGameTime) * 1000f);
				if(delta > maxPing)
				{
					overPingTime += 0.1f;
					if(overPingTime > overPingTimeLimit){
						badNetwork = true;
					}
				}else
				{
					overPingTime = 0f;
					badNetwork = false;
				}
				pingText.text = "Ping "+delta;
				// The popup is raised only while play is running. Once play stops, any raised
				// state is cleared.
				if(isGamePlaying){
					if(badNetwork){
						if(!badNetworkActivated){
							badNetworkActivated = true;
							gameManager.BadNetworking();
						}
					}
					else{
						if(badNetworkActivated){
							badNetworkActivated = false;
							gameManager.NetworkingRestored();
						}
					}
				}else{
					if(badNetworkActivated){						
						badNetworkActivated = false;
						gameManager.NetworkingRestored();
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator PlayingTimer(){
		while(true){
			// Waits one second of GameManager.time, not real time, polling every 0.1 s. On the
			// receiving peer that clock is overwritten by SynchGameTime.
			float sec = GameManager.time+1f;
			while(GameManager.time < sec) yield return new WaitForSeconds(0.1f);
			if(timer){
				if(isGameTimeCountGoing && isGamePlaying){
					playTimeRemain --;
				}
				// The value is sent after every tick, including the final negative one, so the
				// other peer ends its game at the same time.
				if(gameManager.isNetworkPlay && Network.isServer){
					networkView.RPC("SynchRemainingTime", RPCMode.Others, playTimeRemain);
				}
				if(playTimeRemain < 0){
					// The side with more shield wins, and the result is given from the local
					// user's view. For example, left 30 and right 20 with the local user on the
					// right gives YOULOSE. Equal shields give YOUWIN on this peer.
					if(gameManager.leftPlayer.mySpaceShip.shield == gameManager.rightPlayer.mySpaceShip.shield){
						GameOver(PlayResultState.YOUWIN);
					}else{
						if(gameManager.leftPlayer.mySpaceShip.shield >
						   gameManager.rightPlayer.mySpaceShip.shield){
							if(gameManager.leftPlayer.isLocalUser){
								GameOver(PlayResultState.YOUWIN);
							}else{
								GameOver(PlayResultState.YOULOSE);
							}
						}else{
							if(gameManager.rightPlayer.isLocalUser){
								GameOver(PlayResultState.YOUWIN);
							}else{
								GameOver(PlayResultState.YOULOSE);
							}
						}
					}
					break;
				}
				if(timer){
					timer.SetSeconds(playTimeRemain);
				}
				playingTime = GameManager.time - playStartTime;
			}
		}
	}

	public void DestroyBall(int ballID){
		if(gameManager.isNetworkPlay){
			// The RPC is buffered to all peers, including this one, so every peer destroys the
			// same ball ID. 0 means no delay.
			networkView.RPC("DestroyBallNetwork", RPCMode.AllBuffered, ballID, 0f);
		}else{
			BallAttack.DestroyBall(ballID);
		}
	}
	public void DestroyBall(int ballID, float time){
		if(gameManager.isNetworkPlay){
			networkView.RPC("DestroyBallNetwork", RPCMode.AllBuffered, ballID, time);
		}else{
			BallAttack.DestroyBall(ballID, time);
		}
	}
	public void ExplodeBallThroughNetwork(int ballID){
		// Sent only to the other peer; this peer does not receive it.
		networkView.RPC("ExplodeBallNetwork", RPCMode.Others, ballID);
	}
	#region Network
	[RPC]
	void InPlayManagerReady(){
		inPlayManagerReadyCount++;
		Debug.Log("GSW : InPlayManagerReady : count = " + inPlayManagerReadyCount);
	}

	[RPC]
	void SynchRemainingTime(int remainTime){
		// This applies the server's countdown and repeats PlayingTimer's timeout decision using
		// this peer's own isLocalUser flags. Each peer therefore reports the result from its own
		// side.
		playTimeRemain = remainTime;
		if(playTimeRemain < 0){
			if(gameManager.leftPlayer.mySpaceShip.shield == gameManager.rightPlayer.mySpaceShip.shield){
				GameOver(PlayResultState.YOUWIN);
			}else{
				if(gameManager.leftPlayer.mySpaceShip.shield >
				   gameManager.rightPlayer.mySpaceShip.shield){
					if(gameManager.leftPlayer.isLocalUser){
						GameOver(PlayResultState.YOUWIN);
					}else{
						GameOver(PlayResultState.YOULOSE);
					}
				}else{
					if(gameManager.rightPlayer.isLocalUser){
						GameOver(PlayResultState.YOUWIN);
					}else{
						GameOver(PlayResultState.YOULOSE);
					}
				}
			}
		}else{
			if(timer){
				timer.SetSeconds(playTimeRemain);
			}
			playingTime = GameManager.time - playStartTime;
		}
	}
	
	[RPC]
	void NetworkPlayerReady(){
		networkPlayerReadyCount++;
		Debug.Log("GSW : NetworkPlayerReady : count = " + networkPlayerReadyCount);
	}

	[RPC]
	void GoToNetworkPlay(){
		goToNetworkPlay = true;
		Debug.Log("GSW : InPlayManager : GO Sign from Server");
	}

	[RPC]
	void SynchGameTime(float time){
		// The server keeps its own clock and only records when the message arrived, which
		// PingUpdate then measures. A client takes the server's time as its clock.
		if(Network.isServer){
			previousGameTime = GameManager.time;
		}else{
			previousGameTime = time;
			GameManager.time = time;
		}
	}

	[RPC]
	public void RestartGame(){
		gameManager.RestartGame();
	}

	[RPC]
	void DestroyBallNetwork(int ballID, float time){
		Debug.Log(gameObject + " : DestroyBall : id = "+ballID);
		BallAttack.DestroyBall(ballID, time);
	}

	[RPC]
	void ExplodeBallNetwork(int ballID){
		Debug.Log(gameObject + " : ExplodeBallNetwork : id = "+ballID);
		BallAttack b = BallAttack.GetBall(ballID);
		if(b != null){
			b.Explode();
		}
	}
	#endregion
	#region GameOver
	/// <summary>
	/// The result flags are stored by side relative to localPlayerSide. Any result except YOULOSE,
	/// DRAW included, marks the local side as the winner.
	/// </summary>
	public void GameOver(PlayResultState result){
		isGameTimeCountGoing = false;
		leftPlayer.GameOver();
		rightPlayer.GameOver();
		Debug.Log("GameOver Called!!! : Result = " + result);
		if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE){
			gameManager.leftPlayerResult.isWon = true;
			gameManager.rightPlayerResult.isWon = false;
			if(result == PlayResultState.YOULOSE){
				gameManager.leftPlayerResult.isWon = false;
				gameManager.rightPlayerResult.isWon = true;
			}
		}else{
			gameManager.leftPlayerResult.isWon = false;
			gameManager.rightPlayerResult.isWon = true;
			if(result == PlayResultState.YOULOSE){
				gameManager.leftPlayerResult.isWon = true;
				gameManager.rightPlayerResult.isWon = false;
			}
		}
		if(Application.loadedLevel == GlobalDictionary.SinglePlayLoadLevel || Application.loadedLevel == GlobalDictionary.MultiPlayLoadLevel){
			// The isGamePlaying guard runs ProcessGameOver at most once, even when both the timer
			// and other callers reach here.
			if(isGamePlaying){
				isGamePlaying = false;
				StartCoroutine(ProcessGameOver(result));
			}
		}
	}
	/// <summary>
	/// DRAW skips the banners. A win holds its banner for 2 s plus 2 s and a loss for 2 s plus 1 s,
	/// then the game-over banner shows for 3 s before the result scene loads.
	/// </summary>
	IEnumerator ProcessGameOver(PlayResultState result){
		gameManager.localUser.ClearCameraWorkLock();
		switch(result){
		case PlayResultState.DRAW:
			break;
		case PlayResultState.YOUWIN:
			gameManager.localUser.comboSystem.Win();
			gameManager.GetTheOther(gameManager.localUser).comboSystem.Lose();
			if(GlobalSoundBank.instance.soundWin){
				sfx.PlayOneShot(GlobalSoundBank.instance.soundWin);
			}
			if(youWin){
				youWin.gameObject.SetActive(true);
				youWin.On();
				yield return new WaitForSeconds(2f);
				youWin.Off();
				yield return new WaitForSeconds(2f);
				Destroy(youWin.gameObject);
			}
			break;
		case PlayResultState.YOULOSE:
			gameManager.localUser.comboSystem.Lose();
			gameManager.GetTheOther(gameManager.localUser).comboSystem.Win();
			if(GlobalSoundBank.instance.soundLose){
				sfx.PlayOneShot(GlobalSoundBank.instance.soundLose);
			}
			if(youLose){
				youLose.gameObject.SetActive(true);
				youLose.On();
				yield return new WaitForSeconds(2f);
				youLose.Off();
				yield return new WaitForSeconds(1f);
				Destroy(youLose.gameObject);
			}
			break;
		}

		if(gameOver){
			gameOver.gameObject.SetActive(true);
			gameOver.On();
			if(GlobalSoundBank.instance.soundGameOver){
				sfx.PlayOneShot(GlobalSoundBank.instance.soundGameOver);
			}
		}
		yield return new WaitForSeconds(3f);
		GameManager.instance.SetTimeSpeedDefault();
		if(gameManager.isNetworkPlay){
			GameManager.instance.LoadScene(GlobalDictionary.MultiPlayResultLevel);
		}else{
			GameManager.instance.LoadScene(GlobalDictionary.SinglePlayResultLevel);
		}
		enabled = false;
		Destroy(gameObject);
	}	
	#endregion
	public enum InPlayState{
		READY,
		GO,
		PLAY,
		PAUSE,
		KO,
		RESULT
	}
	
	
	
	/// <summary>
	/// isUser is set for the local side, or for both sides in network play; isLocal is set only for
	/// localPlayerSide. The local side takes the counter and defence buttons, starting deactivated
	/// with defence hidden. The other side's buttons are hidden. The HUD widgets are then bound and
	/// the object is activated.
	/// </summary>
	public void RegisterLeftPlayer(PlayerInfo player){
		leftPlayerObj = player.gameObject;
		leftPlayer = player;
		leftPlayer.stand = PlayerInfo.PlayerStand.LEFT_SIDE;
		if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE || gameManager.isNetworkPlay){
			leftPlayer.isUser = true;
		}else{
			leftPlayer.isUser = false;
		}
		if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE){
			leftPlayer.isLocal = true;
			
			leftPlayer.counterSystem.counterButton = counterButtonLeft;
			leftPlayer.counterSystem.counterButton.Deactivate();
			leftPlayer.counterSystem.defenseButton = defenseButtonLeft;
			leftPlayer.counterSystem.defenseButton.Deactivate();
			leftPlayer.counterSystem.defenseButton.gameObject.SetActive(false);
		}else{
			leftPlayer.isLocal = false;
			counterButtonLeft.gameObject.SetActive(false);
			defenseButtonLeft.gameObject.SetActive(false);
		}
		if(leftPlayer.isLocal && leftPlayer.isUser){
			leftPlayer.isLocalUser = true;
		}else{
			leftPlayer.isLocalUser = false;
		}
		leftPlayer.energyGuage = leftEnergyGuage;
		leftPlayer.feverGuageBar = leftFeverGuageBar;
		leftPlayer.hitReactionUI = leftHitReactionUI;
		leftPlayer.scoreText = leftScore;
		leftPlayer.comboCounter = comboCountLeft;
		leftPlayerPhoto.ShowPlayerPhoto(leftPlayer.characterType);
		leftPlayerNameTag.ShowName(leftPlayer.characterType);
		leftPlayerObj.SetActive(true);
	}

	/// <summary>
	/// Mirrors RegisterLeftPlayer for the right side and its widgets.
	/// </summary>
	public void RegisterRightPlayer(PlayerInfo player){
		rightPlayerObj = player.gameObject;
		rightPlayer = player;
		rightPlayer.stand = PlayerInfo.PlayerStand.RIGHT_SIDE;
		if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.RIGHT_SIDE || gameManager.isNetworkPlay){
			rightPlayer.isUser = true;
		}else{
			rightPlayer.isUser = false;
		}
		if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.RIGHT_SIDE){
			rightPlayer.isLocal = true;
			rightPlayer.counterSystem.counterButton = counterButtonRight;
			rightPlayer.counterSystem.counterButton.Deactivate();
			rightPlayer.counterSystem.defenseButton = defenseButtonRight;
			rightPlayer.counterSystem.defenseButton.Deactivate();
			rightPlayer.counterSystem.defenseButton.gameObject.SetActive(false);
		}else{
			rightPlayer.isLocal = false;
			counterButtonRight.gameObject.SetActive(false);
			defenseButtonRight.gameObject.SetActive(false);
		}
		if(rightPlayer.isLocal && rightPlayer.isUser){
			rightPlayer.isLocalUser = true;
		}else{
			rightPlayer.isLocalUser = false;
		}
		rightPlayer.energyGuage = rightEnergyGuage;
		rightPlayer.feverGuageBar = rightFeverGuageBar;
		rightPlayer.hitReactionUI = rightHitReactionUI;
		rightPlayer.scoreText = rightScore;
		rightPlayer.comboCounter = comboCountRight;
		rightPlayerPhoto.ShowPlayerPhoto(rightPlayer.characterType);
		rightPlayerNameTag.ShowName(rightPlayer.characterType);
		rightPlayerObj.SetActive(true);
	}
	
	void SpawnPlayer(){
		// In network play each peer creates only its own side, in group 0, with
		// Network.Instantiate, which also creates it on the other peer.
		if(gameManager.isNetworkPlay){
			if(gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE){
				GlobalDictionary.CharacterType type = gameManager.leftPlayerType;
				if(type != GlobalDictionary.CharacterType.Random){
					Debug.Log("Spawn Left Player : " + type);
					Network.Instantiate(playerPrefab[GlobalDictionary.GetIndex(type)],
					            leftPlayerPosition.position,
					            leftPlayerPosition.rotation,
					            0);
				}else{
					Debug.Log("Spawn Left Player : " + type);
					// Random.Range with ints excludes the maximum, so a random pick uses prefab
					// indices 0 through 5.
					Network.Instantiate(playerPrefab[Random.Range(0,6)],
					            leftPlayerPosition.position,
					            leftPlayerPosition.rotation,
					            0);
				}
				
			}else{
				GlobalDictionary.CharacterType type = gameManager.rightPlayerType;
				if(type != GlobalDictionary.CharacterType.Random){
					Debug.Log("Spawn Right Player : " + type);
					Network.Instantiate(playerPrefab[GlobalDictionary.GetIndex(type)],
					            rightPlayerPosition.position,
					            rightPlayerPosition.rotation,
					            0);
				}else{
					Debug.Log("Spawn Right Player : " + type);
					Network.Instantiate(playerPrefab[Random.Range(0,6)],
					                    rightPlayerPosition.position,
					                    rightPlayerPosition.rotation,
					                    0);
				}
			}
		}else{
			// Offline, both sides are created here and stored directly in leftPlayer and
			// rightPlayer.
			GameObject playerObj;
			
			GlobalDictionary.CharacterType type1 = gameManager.leftPlayerType;
			if(type1 != GlobalDictionary.CharacterType.Random){
				playerObj = Instantiate(playerPrefab[GlobalDictionary.GetIndex(type1)],						
			                                      leftPlayerPosition.position,
			                                      leftPlayerPosition.rotation)as GameObject;
				Debug.Log("Spawn Left Player " + leftPlayer);
			}else{
				playerObj = Instantiate(playerPrefab[Random.Range(0,6)],
				                        leftPlayerPosition.position,
				                        leftPlayerPosition.rotation)as GameObject;
				Debug.Log("Spawn Left Player " + leftPlayer);	
			}
			PlayerInfo pInfo1 = playerObj.GetComponent<PlayerInfo>();
			pInfo1.stand = PlayerInfo.PlayerStand.LEFT_SIDE;
			pInfo1.isInPlay = true;
			leftPlayer = pInfo1;
			
			
			GlobalDictionary.CharacterType type2 = gameManager.rightPlayerType;
			if(type2 != GlobalDictionary.CharacterType.Random){
				playerObj = Instantiate(playerPrefab[GlobalDictionary.GetIndex(type2)],						
			                                      rightPlayerPosition.position,
			                                      rightPlayerPosition.rotation)as GameObject;
				Debug.Log("Spawn Right Player " + rightPlayer);
			}else{
				playerObj = Instantiate(playerPrefab[Random.Range(0,6)],
				                        rightPlayerPosition.position,
				                        rightPlayerPosition.rotation)as GameObject;
				Debug.Log("Spawn Right Player " + rightPlayer);
			}
			PlayerInfo pInfo2 = playerObj.GetComponent<PlayerInfo>();
			pInfo2.stand = PlayerInfo.PlayerStand.RIGHT_SIDE;
			pInfo2.isInPlay = true;
			rightPlayer = pInfo2;
		}
	}
	
	
}
