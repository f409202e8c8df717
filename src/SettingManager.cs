/*
 * Drives the settings panel: BGM and SFX sliders, a vibration switch, and license and exit
 * buttons. Saved values live in PlayerPrefs; LoadSettings, reached through InitSettings, pushes
 * them into the controls, the plug-in's vibration flag and SoundManager. Enabling the panel pauses
 * the game and starts UpdateSettings, which copies current sound levels into the sliders and then
 * applies slider and switch changes each frame. Disabling resumes the game and saves only when
 * something changed.
 */
using UnityEngine;
using System.Collections;

public class SettingManager : MonoBehaviour {

	/// <summary>
	/// Slider positions are volumes divided by these; with 1, the two are equal.
	/// </summary>
	public static float defaultMaxBGMVolume = 1.0f;
	public static float defaultMaxSFXVolume = 1.0f;

	public HUISlideBar bgmSlideBar;
	public HUISlideBar sfxSlideBar;
	public HUIButton licenseButton;
	public HUIButton exitButton;
	public HUIOnOffSwitch vibrationButton;

	/// <summary>
	/// Set when a volume or the vibration switch changes while the panel is open; OnDisable saves
	/// only then.
	/// </summary>
	bool isDirty;

	void Awake()
	{
		if(!bgmSlideBar)
		{
			Debug.LogError("SettingManager : bgmSlideBar is null.");
		}
		if(!sfxSlideBar)
		{
			Debug.LogError("SettingManager : sfxSlideBar is null.");
		}
		if(!licenseButton)
		{
			Debug.LogError("SettingManager : licenseButton is null.");
		}
		if(!exitButton)
		{
			Debug.LogError("SettingManager : exitButton is null.");
		}
		if(!vibrationButton)
		{
			Debug.LogError("SettingManager : vibrationButton is null.");
		}

		isDirty = false;
	}

	void Start () {
		Debug.Log("SettingManager : STARTED !!!");
		GameManager.instance.userName = PlayerPrefs.GetString("Name", "Galaxy 11");

		licenseButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		licenseButton.clickSound = GlobalSoundBank.instance.soundButton;
		exitButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		exitButton.clickSound = GlobalSoundBank.instance.soundButton;
		vibrationButton.clickOnSound = GlobalSoundBank.instance.soundButton;

		bgmSlideBar.grabOffSound = GlobalSoundBank.instance.soundButton;
		sfxSlideBar.grabOffSound = GlobalSoundBank.instance.soundButton;
	}

	public void InitSettings()
	{
		LoadSettings();
	}

	public void SaveSettings()
	{
		PlayerPrefs.SetFloat ("BGM Volume", bgmSlideBar.value);
		Debug.Log ("SettingManager : SAVE : BGM Volume = " + bgmSlideBar.value);
		PlayerPrefs.SetFloat ("SFX Volume", sfxSlideBar.value);
		Debug.Log ("SettingManager : SAVE : SFX Volume = " + sfxSlideBar.value);

		// Vibration is stored as 1 or 0 from the plug-in's flag, not from the button.
		if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch)
		{
			PlayerPrefs.SetInt ("Vibration On/Off", 1);
			Debug.Log ("SettingManager : SAVE : Vibration On");
		}
		else
		{
			PlayerPrefs.SetInt ("Vibration On/Off", 0);
			Debug.Log ("SettingManager : SAVE : Vibration Off");
		}

		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Uses the same keys as the instance version, for callers that have no panel; the vibration
	/// flag again comes from the plug-in.
	/// </summary>
	public static void SaveSettings(float bgm, float sfx)
	{
		PlayerPrefs.SetFloat ("BGM Volume", bgm);
		Debug.Log ("SettingManager : SAVE : BGM Volume = " + bgm);
		PlayerPrefs.SetFloat ("SFX Volume", sfx);
		Debug.Log ("SettingManager : SAVE : SFX Volume = " + sfx);
		
		if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch)
		{
			PlayerPrefs.SetInt ("Vibration On/Off", 1);
			Debug.Log ("SettingManager : SAVE : Vibration On");
		}
		else
		{
			PlayerPrefs.SetInt ("Vibration On/Off", 0);
			Debug.Log ("SettingManager : SAVE : Vibration Off");
		}
		
		PlayerPrefs.Save ();
	}

	public void LoadSettings()
	{
		bgmSlideBar.value = PlayerPrefs.GetFloat("BGM Volume", 1.0f);
		bgmSlideBar.UpdateSlide();
		Debug.Log("SettingManager : LOAD : BGM Volume = "+bgmSlideBar.value);
		sfxSlideBar.value = PlayerPrefs.GetFloat ("SFX Volume", 1.0f);
		sfxSlideBar.UpdateSlide();
		Debug.Log("SettingManager : LOAD : SFX Volume = "+sfxSlideBar.value);

		// Missing keys default to full volume and vibration on; any stored value other than 1
		// counts as off.
		int vibrationFlag = PlayerPrefs.GetInt("Vibration On/Off", 1);
		// The flag is off while PressButton runs and is set afterwards; UpdateSettings uses the
		// same order, so keep the two matched.
		GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = false;
		if (vibrationFlag == 1)
		{
			vibrationButton.PressButton();
			GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = true;
			Debug.Log("SettingManager : LOAD : Vibration On");
		}
		else
		{
			vibrationButton.ReleaseButton();
			GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = false;
			Debug.Log("SettingManager : LOAD : Vibration Off");
		}

		float bgmVol = bgmSlideBar.value * defaultMaxBGMVolume;
		float sfxVol = sfxSlideBar.value * defaultMaxSFXVolume;

		SoundManager.instance.SetBGMVolume(bgmVol);
		SoundManager.instance.SetSFXVolume(sfxVol);

	}


	void OnEnable()
	{
		if(GameManager.instance)
		{
			GameManager.instance.PauseGame();
		}

		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = false;
		}

		// Changes are tracked afresh each time the panel opens.
		isDirty = false;

		StartCoroutine(UpdateSettings());
	}

	void OnDisable()
	{
		if(isDirty)
		{
			SaveSettings();
		}

		if(GameManager.instance)
		{
			GameManager.instance.ResumeGame();
		}

		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = true;
		}
	}

	IEnumerator UpdateSettings()
	{
		if(GUIRoot.instance)
		{
			// Waits until the switch reports isRunning, plus one frame, before setting its state.
			while(!vibrationButton.isRunning)
			{
				yield return null;
			}

			yield return null;

			if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch)
			{
				GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = false;
				vibrationButton.PressButton();
				GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = true;
			}
			else
			{
				vibrationButton.ReleaseButton();
			}

			// Reverses the scaling used on save: a BGM volume of 0.5 with max 1 puts the slider at
			// 0.5.
			bgmSlideBar.value = SoundManager.instance.bgmVolume / defaultMaxBGMVolume;
			bgmSlideBar.UpdateSlide();

			sfxSlideBar.value = SoundManager.instance.sfxVolume / defaultMaxSFXVolume;
			sfxSlideBar.UpdateSlide();

			// Runs each frame while GUIRoot says the settings are showing; nothing runs at all
			// without a GUIRoot instance.
			while(GUIRoot.instance.isSettingsShowing)
			{
				if(SoundManager.instance)
				{
					float bgmVol = bgmSlideBar.value * defaultMaxBGMVolume;
					float sfxVol = sfxSlideBar.value * defaultMaxSFXVolume;

					// A true result from either setter marks the settings dirty; the slider values
					// are re-applied every frame.
					if(SoundManager.instance.SetBGMVolume(bgmVol))
					{
						isDirty = true;
					}
					if(SoundManager.instance.SetSFXVolume(sfxVol))
					{
						isDirty = true;
					}
				}

				// Turning the switch on sets the flag and then vibrates once for
				// pressVibrationTimeMilli; turning it off stops vibration and then clears the
				// flag.
				if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch != vibrationButton.IsPressed())
				{
					if(vibrationButton.IsPressed())
					{
						GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = vibrationButton.IsPressed();

						GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(vibrationButton.pressVibrationTimeMilli);
					}
					else
					{
						GalaxySoccerWarsAndroidPlugIn.instance.StopVibration();
						GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = vibrationButton.IsPressed();
					}
					
					isDirty = true;
				}

				// Exit and Escape only ask GUIRoot to hide the menu; this loop ends when
				// isSettingsShowing goes false.
				if(exitButton.IsClicked()||Input.GetKeyDown(KeyCode.Escape))
				{
					if(GUIRoot.instance)
					{
						GUIRoot.instance.HideMenu();
					}
				}

				if(licenseButton.IsClicked())
				{
					Application.OpenURL("http://www.game-studio.example/eula/");
				}

				yield return null;
			}
		}
	}
}
