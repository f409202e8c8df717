/*
 * Quit and settings banner. In the play scenes it shows a restart, resume and quit pop-up with
 * BGM, SFX and vibration controls; elsewhere it shows a yes/no exit pop-up. Awake wires the pop-up
 * callbacks and sounds. OnEnable hides any other open pop-up, loads the sliders and starts
 * UpdateSetting, which pushes changes to sound and vibration each frame. OnDisable restores the
 * hidden pop-up and saves only if something changed.
 */
using UnityEngine;
using System.Collections;

public class HUIQuitBanner : MonoBehaviour {
	public SimplePopUp popUpBase;
	public SimplePopUp settingAndQuitPopUpBase;
	public HUISlideBar bgmSlideBar;
	public HUISlideBar sfxSlideBar;
	public HUIOnOffSwitch vibrationButton;

	private bool settingAvailable;
	private bool isDirty;


	
	void Awake () {
		isDirty = false;
		settingAvailable = false;

		if(!popUpBase) {
			Debug.LogError("HUIQuitBanner : popUpBase is null");
		}

		if(!settingAndQuitPopUpBase) {
			Debug.LogError("HUIQuitBanner : settingAndQuitPopUpBase is null");
		}
			
		popUpBase.yesClicked = new SimplePopUp.YesClicked(Yes);
		popUpBase.noClicked = new SimplePopUp.NoClicked(No);
		settingAndQuitPopUpBase.restartClicked = new SimplePopUp.RestartClicked(RestartClicked);
		settingAndQuitPopUpBase.resumeClicked = new SimplePopUp.ResumeClicked(ResumeClicked);
		settingAndQuitPopUpBase.quitClicked = new SimplePopUp.QuitClicked(QuitClicked);

		popUpBase.HideAll();

		vibrationButton.clickOnSound = GlobalSoundBank.instance.soundButton;
		bgmSlideBar.grabOffSound = GlobalSoundBank.instance.soundButton;
		sfxSlideBar.grabOffSound = GlobalSoundBank.instance.soundButton;
	}

	void OnEnable() {
		isDirty = false;

		if(GUIRoot.instance && GUIRoot.instance.popUp.isShowing) {
			GUIRoot.instance.popUp.gameObject.SetActive(false);
		}

		if(Application.loadedLevel == GlobalDictionary.SinglePlayLoadLevel || Application.loadedLevel == GlobalDictionary.MultiPlayLoadLevel)
		{
			settingAndQuitPopUpBase.ShowRestartResumeQuit(string.Empty);

			settingAvailable = true;
			// Sliders work in fractions of the maximum volume, so a BGM volume at half its maximum
			// reads 0.5; UpdateSetting multiplies back.
			bgmSlideBar.value = SoundManager.instance.bgmVolume / SettingManager.defaultMaxBGMVolume;
			bgmSlideBar.UpdateSlide();
			sfxSlideBar.value = SoundManager.instance.sfxVolume / SettingManager.defaultMaxSFXVolume;
			sfxSlideBar.UpdateSlide();
			StartCoroutine(UpdateSetting());
		}
		else
		{
			popUpBase.ShowYesNo("Are you sure you want to exit?");
			settingAvailable = false;
		}

		// In network play the game is resumed even while the banner is open.
		if(GameManager.instance.isNetworkPlay)
			GameManager.instance.ResumeGame();
	}

	void OnDisable() {

		if(GUIRoot.instance && GUIRoot.instance.popUp.isShowing) {
			GUIRoot.instance.popUp.gameObject.SetActive(true);
		}

		// 세팅값에 변화가 있을 시, 세팅 세이브
		if(settingAvailable)
		{
			settingAvailable = false;

			// Saves only when UpdateSetting changed a volume or the vibration switch while the
			// banner was open.
			if(isDirty)
				SettingManager.SaveSettings(bgmSlideBar.value, sfxSlideBar.value);
		}
		settingAndQuitPopUpBase.HideAll();
		popUpBase.HideAll();
	}

	void Update() {
		// Escape acts as No, closing the banner and resuming the game.
		if(Input.GetKeyDown(KeyCode.Escape))
			No();
	}

	/// <summary>
	/// Each handler releases its pop-up button before hiding the banner.
	/// </summary>
	public void Yes() {
		popUpBase.yes.ReleaseButton();
		GUIRoot.instance.HideQuit();
		GameManager.instance.ResumeGame();
		GameManager.instance.QuitGame();
	}
	public void No() {
		popUpBase.no.ReleaseButton();
		GUIRoot.instance.HideQuit();
		GameManager.instance.ResumeGame();
	}

	public void RestartClicked() {
		settingAndQuitPopUpBase.restart.ReleaseButton();
		GUIRoot.instance.HideQuit();

		if(GameManager.instance.isNetworkPlay)
		{
			// Network play restarts every peer through an RPC; local play restarts directly.
			InPlayManager.instance.networkView.RPC("RestartGame", RPCMode.All);
		}
		else
		{
			GameManager.instance.RestartGame();
		}
	}
	public void ResumeClicked() {
		settingAndQuitPopUpBase.resume.ReleaseButton();
		GUIRoot.instance.HideQuit();
		GameManager.instance.ResumeGame();
	}
	public void QuitClicked() {
		settingAndQuitPopUpBase.quit.ReleaseButton();
		GUIRoot.instance.HideQuit();
		// 유니티 버그가 있다. OnDisable에서 Activate을 포함한 활성화 작업을 할 경우가 있는데
		// 이때 버튼이 컴파일되지 않는 증상이 있다. activeSelf이 어떠냐에 따라서 달라지는 것 같다.
		GameManager.instance.LoadScene(GlobalDictionary.LobbyLoadLevel); // Main으로 이동
	}

	IEnumerator UpdateSetting()
	{
		// CheckLoop clears the button's pressed state when it starts, so this waits until it is
		// running and one more frame. Otherwise the state set below would be wiped.
		while(!vibrationButton.isRunning)
			yield return null;

		yield return null;

		// enable 과 update 에 대한 호출순서가 보장되지 않으므로 한번 정해주도록 한다.
		if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch)	// prepreference default : false
		{
			// Restoring true afterwards leaves the switch and the button equal, so the loop below
			// sees no change and marks nothing dirty.
			GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = false;	// Disable onValueChanged actions
			vibrationButton.PressButton();
			GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = true;
		}
		else
		{
			vibrationButton.ReleaseButton();
		}

		while(settingAvailable)
		{
			// BGM
			// SFX

			if(SoundManager.instance)
			{
				float bgmVol = bgmSlideBar.value * SettingManager.defaultMaxBGMVolume;
				float sfxVol = sfxSlideBar.value * SettingManager.defaultMaxSFXVolume;

				if(SoundManager.instance.SetBGMVolume(bgmVol))
					isDirty = true;
				if(SoundManager.instance.SetSFXVolume(sfxVol))
					isDirty = true;
			}

			// Vibration
			if(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch != vibrationButton.IsPressed())
			{
				// A mismatch means the user toggled the button. The switch is set true before
				// Vibrate and false only after StopVibration, so both calls run while it is on.
				if(vibrationButton.IsPressed())
				{
					GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = vibrationButton.IsPressed();	// Enable the body of the listener
					GalaxySoccerWarsAndroidPlugIn.instance.Vibrate(vibrationButton.pressVibrationTimeMilli);
				}
				else
				{
					GalaxySoccerWarsAndroidPlugIn.instance.StopVibration();
					GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch = vibrationButton.IsPressed();	// Enable the body of the listener
				}
				isDirty = true;
			}

			yield return null;
		}
	}
}
