/*
 * Runs the game's lobby: it waits for the game manager to report a ready state, then polls the
 * lobby buttons every physics step. Choosing single or group play fills in the game manager's
 * sides and character types, pauses the game and sets goPlayScene. After that, FixedUpdate waits
 * for the UI transitions to finish, closes the main panel and starts LoadAfterSec. LoadAfterSec
 * shows the tutorial overlays, then a loading view, then loads the next scene. On Android, group
 * play first goes through a coroutine that waits for the plug-in to report a connection.
 */
using UnityEngine;
using System.Collections;

public class LobbyManager : MonoBehaviour
{
	public PlayerSelect playerSelect;
	public WheelInputControl playerSelectWheelControl;
	public HUIButton singlePlayButton;
	public HUIButton groupPlayButton;
	public HUIButton settingsButton;
	public HUIButton galaxyButton;
	public GameObject blackShade;
	public TransformSwitch mainPanel;
	public LoadingViewControl loadingView;
	public LoadingViewControl networkLoadingView;
	
	/// <summary>
	/// Lobby UI switches that are turned off together when leaving; the main panel is only closed
	/// once none of them is still switching.
	/// </summary>
	public TransformSwitch[]	uis;
	
	public GUITexture tutorialAttack;
	public GUITexture tutorialCounter;
	
	/// <summary>
	/// Once true, FixedUpdate stops reading buttons and runs the exit sequence instead.
	/// </summary>
	public bool goPlayScene;
	/// <summary>
	/// Chooses which loading view LoadAfterSec shows; the scene to load is chosen from
	/// GameManager.isNetworkPlay instead.
	/// </summary>
	public bool isGroupPlay;

	/// <summary>
	/// Only logs missing references; nothing is disabled or replaced here.
	/// </summary>
	private void Awake()
	{
		if (!singlePlayButton)
			Debug.LogError("LobbyManager : singlePlayButton is null");
		
		if (!groupPlayButton)
			Debug.LogError("LobbyManager : groupPlayButton is null");
		
		if (!settingsButton)
			Debug.LogWarning("LobbyManager : settingsButton is null");
		
		if (!mainPanel)
			Debug.LogError("LobbyManager : mainPanel is null");
		
		if (!loadingView)
			Debug.LogError("LobbyManager : loadingView is null");
		
		if (!networkLoadingView)
			Debug.LogError("LobbyManager : networkLoadingView is null");
		
		if (!playerSelect)
			Debug.LogWarning("LobbyManager : playerSelect is null");
		
		if (!playerSelectWheelControl)
			Debug.LogWarning("LobbyManager : playerSelectWheelControl is null");
		
		if(!blackShade)
			Debug.LogWarning("LobbyManager : blackShade is null");
	}


	// Use this for initialization
	void Start ()
	{
		// FixedUpdate stays off until ReadyGo turns the component back on; the coroutine keeps
		// running while the component is disabled.
		this.enabled = false;
		isGroupPlay = false;
		GameManager.instance.isNetworkPlay = false;

		StartCoroutine(ReadyGo());
		goPlayScene = false; 
		
		singlePlayButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		singlePlayButton.clickSound = GlobalSoundBank.instance.soundButton;
		groupPlayButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		groupPlayButton.clickSound = GlobalSoundBank.instance.soundButton;
		settingsButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		settingsButton.clickSound = GlobalSoundBank.instance.soundButton;
		
		blackShade.SetActive(false);
		
		if (tutorialAttack)
			tutorialAttack.enabled = false;
		
		if (tutorialCounter)
			tutorialCounter.enabled = false;
	}
	
	void FixedUpdate()
	{
		if (!goPlayScene) // in the lobby
		{
			if (singlePlayButton.IsClicked())
			{
				isGroupPlay = false;
				GameManager.instance.isNetworkPlay = false;

				goPlayScene = true;

				for (int i = 0, len = uis.Length; i < len; i++)
					uis[i].Off();

				
				// Single play always puts the local player on the left with the selected
				// character, against ALIEN on the right.
				GameManager.instance.localPlayerSide	= PlayerInfo.PlayerStand.LEFT_SIDE;
				GameManager.instance.leftPlayerType		= playerSelect.currentPlayer.characterType;
				GameManager.instance.rightPlayerType	= GlobalDictionary.CharacterType.ALIEN;
				
				GameManager.instance.PauseGame();
			}

			if (groupPlayButton.IsClicked())
			{
				blackShade.SetActive(true);

				// On Android the connection is asynchronous, so the scene switch is left to
				// DefferedGroupPlayGo; blackShade is cleared in both branches.
				if (Application.platform == RuntimePlatform.Android)
				{
					if(GalaxySoccerWarsAndroidPlugIn.instance.IsGroupPlaySupported())
					{
						blackShade.SetActive(false);

						GUIRoot.instance.ShowPopUp("GroupPlay is connecting...");
						GalaxySoccerWarsAndroidPlugIn.instance.StartGroupPlay();
						
						StartCoroutine(DefferedGroupPlayGo());
					}
					else
					{
						blackShade.SetActive(false);

						GUIRoot.instance.ShowOKPopUp("GroupPlay is not supported.\n Samsung mobile device with \nAndroid 4.3 required for Group Play.", 7.5f);
					}
				}
				else
				{
					// Off Android the group play setup is done at once, with no wait for a
					// connection.
					if(GalaxySoccerWarsAndroidPlugIn.instance.IsGroupPlaySupported())
					{
						isGroupPlay = true;
						GameManager.instance.PauseGame();
		
						GameManager.instance.isNetworkPlay = true;

						goPlayScene = true;
		
						for (int i = 0, len = uis.Length; i < len; i++)
							uis[i].Off();
						
						// The server takes the left side and the client the right; the other side
						// is always UNKNWON_FRIEND.
						if(GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayServer())
						{
							GameManager.instance.localPlayerSide	= PlayerInfo.PlayerStand.LEFT_SIDE;
							GameManager.instance.leftPlayerType		= playerSelect.currentPlayer.characterType;
							GameManager.instance.rightPlayerType	= GlobalDictionary.CharacterType.UNKNWON_FRIEND;
						}
						else
						{
							GameManager.instance.localPlayerSide	= PlayerInfo.PlayerStand.RIGHT_SIDE;
							GameManager.instance.leftPlayerType		= GlobalDictionary.CharacterType.UNKNWON_FRIEND;
							GameManager.instance.rightPlayerType	= playerSelect.currentPlayer.characterType;
						}
					}
					else
					{
						isGroupPlay = false;
						blackShade.SetActive(false);
						GUIRoot.instance.ShowOKPopUp("GroupPlay is not supported.\n Samsung mobile device with \nAndroid 4.3 required for Group Play.", 7.5f);
					}
				}
			}

			if(settingsButton.IsClicked())
			{
				if(GUIRoot.instance)
					GUIRoot.instance.ShowMenu();
			}

			if(galaxyButton.IsClicked())
			{
				Application.OpenURL ("http://www.studio-home.example/");
			}
		}
		else
		{
			// Exit sequence: wait for every UI and the main panel to finish switching, then switch
			// the main panel off and deactivate the UIs.
			if (mainPanel.isOn)
			{
				bool off = true;
				
				for (int i = 0, len = uis.Length; i < len; ++i)
				{
					if (uis[i].isSwitching)
					{
						off = false;
						break;
					}
				}
				
				if (off && !mainPanel.isSwitching)
				{
					mainPanel.Off();
					
					foreach (var ui in uis)
						ui.gameObject.SetActive(false);
				}
			}
			else if (!mainPanel.isSwitching)
			{
				// Disabling first stops FixedUpdate from starting LoadAfterSec again on the next
				// step while the panel stays off.
				this.enabled = false;
				StartCoroutine(LoadAfterSec(loadingView.showDuration));
			}
		}
	}

	/// <summary>
	/// Pauses the game, then on Android waits 1 s and polls the plug-in for a connection before
	/// choosing sides the same way as the non-Android group play branch.
	/// </summary>
	private IEnumerator DefferedGroupPlayGo()
	{
		GameManager.instance.PauseGame();

		if (Application.platform == RuntimePlatform.Android)
		{
			yield return new WaitForSeconds(1.0f);

			float waitTime = 0.0f;

			isGroupPlay = false;

			// Checks every 0.1 s and stops early on the first connected result; with no connection
			// isGroupPlay stays false after about 2.5 s of polling.
			while(waitTime < 2.5f)
			{
				yield return new WaitForSeconds(0.1f);
				waitTime += 0.1f;

				isGroupPlay = GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayConnected();

				if(isGroupPlay)
					break;
			}
		}
		else
		{
			isGroupPlay = true;
		}

		blackShade.SetActive(false);

		if (isGroupPlay)
		{
			GameManager.instance.isNetworkPlay = true;

			goPlayScene = true;
			
			int length = uis.Length;
			
			for (int i = 0; i < length; ++i)
			{
				uis[i].Off();
			}

			if(GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayServer())
			{
				GameManager.instance.localPlayerSide	= PlayerInfo.PlayerStand.LEFT_SIDE;
				GameManager.instance.leftPlayerType		= playerSelect.currentPlayer.characterType;
				GameManager.instance.rightPlayerType	= GlobalDictionary.CharacterType.UNKNWON_FRIEND;
			}
			else
			{
				GameManager.instance.localPlayerSide	= PlayerInfo.PlayerStand.RIGHT_SIDE;
				GameManager.instance.leftPlayerType		= GlobalDictionary.CharacterType.UNKNWON_FRIEND;
				GameManager.instance.rightPlayerType	= playerSelect.currentPlayer.characterType;
			}

			GUIRoot.instance.HidePopUp();
		}
		else
		{
			GUIRoot.instance.ShowOKPopUp("GroupPlay connection failed.\nPlease try again.", 5.0f);
			GameManager.instance.ResumeGame();
		}
	}
	
	/// <summary>
	/// Checks the game state once per frame and, on the first READY, calls GoGame and enables
	/// FixedUpdate.
	/// </summary>
	private IEnumerator ReadyGo()
	{
		while (true)
		{
			if (GameManager.instance.state == GameManager.GameState.GAMESTATE_READY)
			{
				GameManager.instance.GoGame();
				
				this.enabled = true;
				break;
			}
			else
				yield return null;
		}
	}

	/// <summary>
	/// sec is both the loading view's display time and the wait before the scene load.
	/// </summary>
	private IEnumerator LoadAfterSec(float sec)
	{
		// The music call gets the reciprocal of sec; for a sec of 2 it receives 0.5.
		JukeBox.instance.StopMusic(1.0f / sec);

		// Each tutorial overlay shows for up to 5 s and can be skipped by touching or pressing the
		// mouse.
		if (tutorialAttack)
		{
			float duration = 5.0f;
			float touchDuration = 0.0f;
			float playingTime = 0;
			tutorialAttack.enabled = true;
			
			while (duration > 0.0f)
			{
				// Input is ignored for the first 0.2 s of the overlay (0.3 s for the second one).
				if(playingTime > 0.2f)
				{
					if (Input.touchCount > 0 || Input.GetMouseButton(0))
						touchDuration += Time.deltaTime;
					else
						touchDuration = 0.0f;
					
					// The 0.01 s threshold is passed by a single frame of input at normal frame
					// rates; at 60 fps one frame adds about 0.0167 s.
					if(touchDuration > 0.01f)
						break;
				}
				
				playingTime += Time.deltaTime;
				duration -= Time.deltaTime;
				
				yield return null;
			}
			tutorialAttack.enabled = false;
		}

		if (tutorialCounter)
		{
			float duration = 5.0f;
			float touchDuration = 0.0f;
			float playingTime = 0;
			tutorialCounter.enabled = true;
			
			while (duration > 0.0f)
			{
				if(playingTime > 0.3f)
				{
					if (Input.touchCount > 0 || Input.GetMouseButton(0))
						touchDuration += Time.deltaTime;
					else
						touchDuration = 0.0f;
					
					if(touchDuration > 0.01f)
						break;
				}
				
				playingTime += Time.deltaTime;
				duration -= Time.deltaTime;
				
				yield return null;
			}
			
			tutorialCounter.enabled = false;
		}
		
		Debug.Log("LoadAfterSec :: isGroupPlay = " + isGroupPlay );
		// Only the chosen loading view is shown; the other one is deactivated.
		if(isGroupPlay)
		{
			networkLoadingView.ShowLoading();
			loadingView.gameObject.SetActive(false);
		}
		else
		{
			loadingView.ShowLoading();
			networkLoadingView.gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(sec);
		
		// GameManager.isNetworkPlay, not isGroupPlay, decides between the multiplayer matching
		// scene and the single play scene.
		if (GameManager.instance.isNetworkPlay)
		{
			if (GameManager.instance.LoadScene(GlobalDictionary.MultiPlayMatchingLoadLevel))
			{
				this.enabled = false;
				Destroy(mainPanel.gameObject);
			}
		}
		else
		{
			if (GameManager.instance.LoadScene(GlobalDictionary.SinglePlayLoadLevel))
			{
				this.enabled = false;
				Destroy(mainPanel.gameObject);
			}
		}
	}

	/// <summary>
	/// Public helpers that switch every lobby UI off or on, using the same loop as the exit path.
	/// </summary>
	public void HideUIs()
	{
		for (int i = 0, len = uis.Length; i < len; i++)
			uis[i].Off();
	}
	
	public void ShowUIs()
	{
		for (int i = 0, len = uis.Length; i < len; i++)
			uis[i].On();
	}
}
