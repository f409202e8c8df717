using UnityEngine;
using System.Collections;

/// <summary>
/// Persistent singleton that drives the game state machine, game time, pausing and delayed resume,
/// network trouble popups and scene loading.
/// </summary>
public class GameManager : MonoBehaviour
{
	public string	gameName;         // the name of the game
	public string	userName;         // Username (email or nickname)
	public string	userCountry;	  // UserCountry as ISO
	public string	deviceModel;      // Device model
	public string	deviceID;         // The unique device id
	public string	gameVersion;      // This games's version

	public DebugManager debugManager;   // Debug Manager
	public DisplayManager displayManager;	// Display Manager
	public SoundManager	soundManager;	// Sound Manager
	public GameRoot	gameRoot;			// Game Root
	public GUIRoot	guiRoot;			// GUI Root

	public bool isNetworkPlay;	// true if this game is in network play
	public bool isServer;		// true if this is the server
	public PlayerInfo localUser;    // Local User's info that comes from login process.
	public PlayerInfo leftPlayer;
	public PlayerInfo rightPlayer;
	public PlayerInfo.PlayerStand localPlayerSide;  // local player stand side

	public static float time;   // game's time

	public GameManager.GameResult leftPlayerResult;	// the left player's result
	public GameManager.GameResult rightPlayerResult;	// the right player's result

	public enum GameState {         // Game Manager's State
		GAMESTATE_INIT,
		GAMESTATE_MANAGER_READY,
		GAMESTATE_WAIT,
		GAMESTATE_LOADING,
		GAMESTATE_OPTION,
		GAMESTATE_READY,
		GAMESTATE_RUNNING,
		GAMESTATE_PAUSE,
		GAMESTATE_END,
	}
	public GameState state;     // the state of the game

	public GlobalDictionary.CharacterType localPlayerType;      // Local player character type
	public GlobalDictionary.CharacterType leftPlayerType;       // Left player character type
	public GlobalDictionary.CharacterType rightPlayerType;      // Right player character type

	public int lastLevelPrefix;										// the last level that was loaded

	public bool isBadNetworking;   // Is the network bad?

	private float resumeWaitTime;   // Resume wait time

	[System.Serializable]
	public class GameResult	{
		public int maxCombo;
		public int perfectCount;
		public int counter;
		public int energy;
		public int playScore;
		public int totalScore;
		public bool isWon;
	}

	private int managerID;
	public static int idSeed = 0;

	private bool resumeAfter;

	/// <summary>
	/// Every copy takes a fresh managerID, so log lines from a duplicate that is about to be
	/// destroyed can be told apart from the kept instance.
	/// </summary>
	void Awake() {
		resumeAfter = false;
		managerID = GameManager.idSeed++;

		// The first GameManager survives scene loads; any later copy from a reloaded scene
		// destroys itself, so fields set here belong only to the kept instance.
		if (instance == null) {	// Let's make this object persistant.
			instance = this;
			DontDestroyOnLoad( gameObject );

			state = GameState.GAMESTATE_INIT;
			time = 0.0f;

			// Get Device ID
			if(Application.platform != RuntimePlatform.Android) {
				userName = SystemInfo.deviceName;
			}
			deviceModel = SystemInfo.deviceModel;
			deviceID = SystemInfo.deviceUniqueIdentifier;
		}
		else {
			Destroy( gameObject );	// Or destroy it if it already exists.
			return;
		}
	}

	public static GameManager instance = null;		// Need to make GameManager accessible from any where.

	/// <summary>
	/// A duplicate destroyed in Awake can still reach Start in the same frame, so it must not start
	/// a second main loop.
	/// </summary>
	void Start() {
		// Check for duplicates
		if (instance != this) {
			return;
		}

		isBadNetworking = false;

		debugManager = DebugManager.instance;
		displayManager = DisplayManager.instance;
		soundManager = SoundManager.instance;
		gameRoot = GameRoot.instance;
		guiRoot = GUIRoot.instance;
		
		// Manager Ready! let's go manager's loop!
		state = GameState.GAMESTATE_MANAGER_READY; // Manager was in active to manage game state changes. ex> Network error, application was in pause. etc.

		Debug.Log( managerID + " : Device Name = " + userName );
		Debug.Log( managerID + " : Device Model = " + deviceModel );
		Debug.Log( managerID + " : Device ID = " + deviceID );

		StartCoroutine( ManagerMainLoop() );
	}

	/// <summary>
	/// Runs once per fixed step; game time advances only while RUNNING, scaled by timeSpeed, so
	/// pausing (timeSpeed 0) also freezes it.
	/// </summary>
	IEnumerator ManagerMainLoop() {
		while(true) {
			// MANAGER_READY and WAIT are passed straight through to READY on the next fixed step,
			// so WaitGame has effect for at most one step.
			if( state == GameState.GAMESTATE_MANAGER_READY || state == GameState.GAMESTATE_WAIT ) {
				state = GameState.GAMESTATE_READY;	// ignore wait
			}

			if( state == GameState.GAMESTATE_RUNNING ) {
				time += Time.fixedDeltaTime * timeSpeed;
			}

			// Delayed resume counts down in fixed steps and fires on the first step after the wait
			// goes below zero; a delay of 0 resumes after two steps.
			if( resumeAfter ) {
				if(resumeWaitTime < 0.0f) {
					ResumeGame();
					resumeAfter = false;
				}
				else {
					resumeWaitTime -= Time.fixedDeltaTime;
				}
			}

			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Loading is finished here, so the manager reopens the network queue through LoadScene and
	/// re-enables itself after LoadScene disabled it; only levels 3, 4 and 6 keep network play on.
	/// </summary>
	void OnLevelWasLoaded( int level ) {
		if( state == GameState.GAMESTATE_LOADING ) {
			LoadScene( level );
		}
		enabled = true; // enable game manager again.
		state = GameState.GAMESTATE_READY;

		if( level != GlobalDictionary.MultiPlayMatchingLoadLevel && level != GlobalDictionary.MultiPlayLoadLevel && level != GlobalDictionary.MultiPlayResultLevel ) {
			isNetworkPlay = false;
		}
	}

	/// <summary>
	/// Multiplied into game time; 0 stops game time without touching Unity's Time.timeScale.
	/// </summary>
	public  float timeSpeed = 1.0f;      // Speed of time. Should be *multiplied* to time var.
	public  float defaultTimeSpeed = 1.0f;      // Speed of time default.
	private float timeSpeedBackup = 1.0f; // Speed of time backup.

	/// <summary>
	/// Returns true only when this call starts a load, and leaves the network queue closed until the
	/// level is in; a call made while already LOADING just reopens the network queue and notifies
	/// objects, and returns false.
	/// </summary>
	public bool LoadScene( int levelPrefix ) {
		Debug.Log( "GameManaer : LoadScene : " + levelPrefix + " at state = " + state );
		lastLevelPrefix = levelPrefix;
		// Temporarily disable the processing of (some) incoming messages,
		// since these may turn up during scene loading
		Network.SetSendingEnabled( 0, false );
		Network.isMessageQueueRunning = false;
		// Set network's default message group.
		Network.SetLevelPrefix( levelPrefix );
		if( state != GameState.GAMESTATE_LOADING ) {
			state = GameState.GAMESTATE_LOADING;

			enabled = false;
			Application.LoadLevel( levelPrefix );
			return true;
		} else {	// if this is on messageing about loading scene, just continue
			Network.isMessageQueueRunning = true;
			Network.SetSendingEnabled( 0, true );
			// Notify our other game objects that we've loaded the level!
			GameObject[] allGameObjects;
			allGameObjects = (GameObject[])FindObjectsOfType( typeof( GameObject ) );
			foreach( GameObject go in allGameObjects ) {
				go.SendMessage( "OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver );
			}
			return false;
		}
	}

	public void GoGame() {
		Debug.Log( gameName + " : GoGame at state = " + state );
		if(state == GameState.GAMESTATE_READY) {
			state = GameState.GAMESTATE_RUNNING;
		}
	}

	/// <summary>
	/// Guarded by isBadNetworking so repeated reports pause and show the popup only once until
	/// NetworkingRestored clears it.
	/// </summary>
	public void BadNetworking() {
		if( !isBadNetworking ) {
			Debug.Log( gameName + " : BAD Networking : PauseGame at state = " + state );
			PauseGame();
			guiRoot.ShowPopUp( "Paused\n\nNetwork is unstable.", 10.0f );
			isBadNetworking = true;
			guiRoot.quitAvaiable = true;
		}
	}

	/// <summary>
	/// Unlike PauseGame this does not save timeSpeed, so a later ResumeGame restores whatever
	/// timeSpeedBackup last held.
	/// </summary>
	public void NetworkDisconnected() {
		Debug.Log( gameName + " : Network Disconnected : PauseGame at state = " + state );
		state = GameState.GAMESTATE_PAUSE;
		guiRoot.HidePopUp();
		guiRoot.ShowOKPopUp( "GroupPlay Disconnected.\nThe opponent has left the match.", 5.0f );
		timeSpeed = 0.0f;
		isBadNetworking = true;
	}

	public void NetworkingRestored() {
		if( isBadNetworking ) {
			Debug.Log( gameName + " : Networking Restored : Resume Game at state = " + state );
			guiRoot.HidePopUp();
			ResumeGame();
			isBadNetworking = false;
		}
	}

	/// <summary>
	/// A second call while paused is ignored so the backup is not overwritten with 0.
	/// </summary>
	public void PauseGame() {
		if(state != GameState.GAMESTATE_PAUSE) {
			Debug.Log( gameName + " : PauseGame at state = " + state );
			timeSpeedBackup = timeSpeed;
			timeSpeed = 0.0f;           // pause timing
			state = GameState.GAMESTATE_PAUSE;
		}
	}

	/// <summary>
	/// Resume is deferred to the main loop; calling again restarts the countdown with the new
	/// delay.
	/// </summary>
	public void ResumeGame( float delay ) {
		resumeAfter = true;
		resumeWaitTime = delay;
	}

	/// <summary>
	/// Forces RUNNING from any state, including READY or END.
	/// </summary>
	public void ResumeGame() {
		Debug.Log( gameName + " : ResumeGame at state = " + state );
		state = GameState.GAMESTATE_RUNNING;
		timeSpeed = timeSpeedBackup;
	}

	public void WaitGame() {
		Debug.Log( gameName + " : WaitGame at state = " + state );
		state = GameState.GAMESTATE_WAIT;
	}

	public void QuitGame() {
		Debug.Log( "GameManager : " + gameName + " : QuitGame, Bye!" );
		state = GameState.GAMESTATE_END;
		Application.Quit();
	}

	public bool IsRunning() {
		return (state == GameState.GAMESTATE_RUNNING) ? true : false;
	}

	public void SetTimeSpeed( float speed ) {
		Debug.Log( "SetTimeSpeed : speed = " + speed );
		timeSpeed = speed;
	}

	public void SetTimeSpeedDefault() {
		timeSpeed = defaultTimeSpeed;
	}

	/// <summary>
	/// Anything not LEFT counts as the right player.
	/// </summary>
	public PlayerInfo GetTheOther( PlayerInfo player ) {
		if( player.stand == PlayerInfo.PlayerStand.LEFT_SIDE ) {
			return rightPlayer;
		} else {
			return leftPlayer;
		}
	}

	/// <summary>
	/// Ignored while a load is already in progress; reloads the network or single play scene.
	/// </summary>
	public void RestartGame() {
		Debug.Log( "== RESTART GAME ================" );
		if( state != GameState.GAMESTATE_LOADING ) {
			if( isNetworkPlay ) {
				instance.LoadScene( GlobalDictionary.MultiPlayMatchingLoadLevel );
			} else {
				instance.LoadScene( GlobalDictionary.SinglePlayLoadLevel );
			}
		}
	}
}
