/*
 * Builds the lobby and result scenes by hand, boots the game on the test host with a chosen
 * platform and prefs file, and drives it with simulated mouse, touch and key input to check
 * character select, settings, the quit banner, single and group play, the result screen and
 * vibration. Boot hooks Host.onLevelLoad, so each scene load rebuilds that level's objects and
 * counts the load. Lobby boots and loads level 1. The input helpers turn GUI positions into screen
 * pixels and step frames between presses. Each test ends by asserting that the host caught no
 * exceptions.
 */
using System.IO;
using com.quavilor.renlavex;
using UnityEngine;
using Xunit;
using CharacterType = GlobalDictionary.CharacterType;

/// Character select, settings, quit banner, single play, result screen, vibration.
public class LobbyTests
{
	// ---- Fixture: the lobby (level 1) and result (levels 5, 6) scenes as the editor would hold them ----

	static GameObject Node(string name, GameObject parent, float x = 0, float y = 0) { return FirstScene.Node(name, parent, x, y); }
	static HUIButton Button(string name, GameObject parent, float x, float y) { return FirstScene.Button<HUIButton>(name, parent, x, y); }
	static GUIText Text(string name, GameObject parent) { return Node(name, parent).AddComponent<GUIText>(); }

	/// <summary>
	/// Makes count empty children named after the parent plus their index. The loading view's
	/// arrays are looked up with GlobalDictionary's character indices, so they need 15 entries.
	/// </summary>
	static GameObject[] Faces(GameObject parent, int count)
	{
		GameObject[] faces = new GameObject[count];
		for (int i = 0; i < count; i++) faces[i] = Node(parent.name + " " + i, parent);
		return faces;
	}

	/// <summary>
	/// Four photos, one per wheel character. Each gets a Renderer because Alpha reads the
	/// cross-fade from its material colour.
	/// </summary>
	static LobbyMainPhoto MainPhoto(GameObject parent)
	{
		LobbyMainPhoto photo = Node("Main Photo", parent).AddComponent<LobbyMainPhoto>();
		photo.on = new Material(); photo.off = new Material(); photo.on2 = new Material(); photo.off2 = new Material();
		photo.photos = Faces(photo.gameObject, 4);
		foreach (GameObject p in photo.photos) p.AddComponent<Renderer>();
		return photo;
	}

	/// <summary>
	/// Starts on, so LobbyManager begins with its panels shown; single play must switch them off.
	/// The off position is one screen height below.
	/// </summary>
	static TransformSwitch Switch(string name, GameObject parent)
	{
		TransformSwitch ui = Node(name, parent).AddComponent<TransformSwitch>();
		ui.offPosition = new Vector3(0, -720, 0);
		ui.isOn = true;
		return ui;
	}

	/// <summary>
	/// Public because LanCopy's matching scene builds its two views with it. network sets
	/// dontDestroyUntilNetworkGameStart, which is true for the group-play view only.
	/// </summary>
	public static LoadingViewControl LoadingView(string name, bool network)
	{
		GameObject go = Node(name, null);
		LoadingViewControl view = go.AddComponent<LoadingViewControl>();
		view.dontDestroyUntilNetworkGameStart = network;
		view.leftSlot = Node("Left Photo", go).AddComponent<PhotoSlot>();
		view.rightSlot = Node("Right Photo", go).AddComponent<PhotoSlot>();
		view.leftName = Node("Left Name", go).AddComponent<NameTagSlot>();
		view.rightName = Node("Right Name", go).AddComponent<NameTagSlot>();
		view.leftSlot.photos = Faces(view.leftSlot.gameObject, 15);
		view.rightSlot.photos = Faces(view.rightSlot.gameObject, 15);
		view.leftName.nameTags = Faces(view.leftName.gameObject, 15);
		view.rightName.nameTags = Faces(view.rightName.gameObject, 15);
		return view;
	}

	/// <summary>
	/// Public because LanCopy builds the lobby with it on level 1. Button positions are GUI units:
	/// group play at (0, -300) maps through At to screen (640, 60), and the left arrow at (-500, 0)
	/// maps to (140, 360), the points LanCopy taps.
	/// </summary>
	public static void BuildLobby()
	{
		GameObject lobby = Node("Lobby", null);
		LobbyManager manager = lobby.AddComponent<LobbyManager>();
		manager.mainPanel = Switch("Main Panel", lobby);
		TransformSwitch menuUI = Switch("Menu UI", manager.mainPanel.gameObject), selectUI = Switch("Select UI", manager.mainPanel.gameObject);
		manager.uis = new TransformSwitch[] { menuUI, selectUI };
		manager.singlePlayButton = Button("Single Play", menuUI.gameObject, -300, -300);
		manager.groupPlayButton = Button("Group Play", menuUI.gameObject, 0, -300);
		manager.settingsButton = Button("Settings", menuUI.gameObject, 300, -300);
		manager.galaxyButton = Button("Galaxy", menuUI.gameObject, 500, 300);
		manager.blackShade = Node("Black Shade", lobby);
		manager.tutorialAttack = Node("Tutorial Attack", lobby).AddComponent<GUITexture>();
		manager.tutorialCounter = Node("Tutorial Counter", lobby).AddComponent<GUITexture>();
		manager.loadingView = LoadingView("Loading View", false);
		manager.networkLoadingView = LoadingView("Network Loading View", true);

		// The wheel of characters, turned so that its centre slot (2 of 4) faces the lobby camera.
		GameObject wheel = Node("Wheel", lobby);
		wheel.transform.rotation = Quaternion.Euler(0, 180, 0);
		WheelInputControl input = manager.playerSelectWheelControl = wheel.AddComponent<WheelInputControl>();
		// Covers screen x 200 to 1080 and y 160 to 560, so the drags starting at (300, 300) land
		// inside it.
		input.touchArea = new Rect(200, 160, 880, 400);
		input.leftArrow = Button("Left Arrow", selectUI.gameObject, -500, 0);
		input.rightArrow = Button("Right Arrow", selectUI.gameObject, 500, 0);
		input.currentCamera = Node("Lobby Camera", lobby).AddComponent<Camera>();
		// Backed off along z so the wheel is in view; the tap test projects a character through
		// this camera to find where to touch.
		input.currentCamera.transform.position = new Vector3(0, 0, -10);
		// No TransformWheel is added here, so this line expects one to be on the wheel already
		// once WheelInputControl is added.
		wheel.GetComponent<TransformWheel>().radius = 2;
		PlayerSelect select = manager.playerSelect = Node("Player Select", lobby).AddComponent<PlayerSelect>();
		select.wheel = wheel.GetComponent<TransformWheel>();
		select.mainPhoto = MainPhoto(lobby);
		select.player = new PlayerInfo[4];
		for (int i = 0; i < 4; i++)
		{
			PlayerInfo player = select.player[i] = Node("Character " + i, wheel).AddComponent<PlayerInfo>();
			player.isInPlay = false;
			// Enum arithmetic: by the tests' asserts, slot 1 is LIONEL_MESSI, slot 2 IKER_CASILLAS
			// and slot 3 MARIO_GOTZE.
			player.characterType = CharacterType.CRISTIANO_RONALDO + i;
			player.tag = GlobalDictionary.PLAYER_TAG;
			player.gameObject.AddComponent<SphereCollider>();
		}
		// The loading views are root objects, not children of the lobby, so activating the lobby
		// leaves them off; they are switched on separately.
		lobby.SetActive(true);
		manager.loadingView.gameObject.SetActive(true);
		manager.networkLoadingView.gameObject.SetActive(true);
	}

	/// <summary>
	/// Built for both level 5 and level 6 by Boot's load hook.
	/// </summary>
	static void BuildResult()
	{
		GameObject scene = Node("Result", null);
		ResultViewManager result = scene.AddComponent<ResultViewManager>();
		result.mainPhoto = MainPhoto(scene);
		result.lobbyButton = Button("Lobby", scene, -300, -300);
		result.retryButton = Button("Retry", scene, 300, -300);
		result.maxCombo = Text("Max Combo", scene);
		result.perfectTouch = Text("Perfect Touch", scene);
		result.counter = Text("Counter", scene);
		result.energy = Text("Energy", scene);
		result.bsetScore = Text("Best Score", scene);
		result.totalScore = Text("Total Score", scene);
		result.youWin = Node("You Win", scene);
		result.youLose = Node("You Lose", scene);
		scene.SetActive(true);
	}

	// The smallest objects a combo state's pass and fail run on: a local user's player, its combo system and sound.
	static ComboState Combo()
	{
		// Only ComboSystem is added here; the ComboState is read off the same object, so
		// ComboSystem must bring it along.
		GameObject go = Node("Combo", null);
		PlayerInfo player = go.AddComponent<PlayerInfo>();
		player.isInPlay = false;
		player.isUser = player.isLocal = true;
		player.comboSystem = go.AddComponent<ComboSystem>();
		player.sfxPlayer = Node("SFX", go).AddComponent<SFXPlayer>();
		player.sfxPlayer.player = player;
		go.GetComponent<ComboState>().player = player;
		go.SetActive(true);
		// One frame lets the new components start before the test calls ComboPass and ComboFail.
		Host.Frame();
		return go.GetComponent<ComboState>();
	}

	/// <summary>
	/// Level loads since the last Boot. The quit test compares it before and after Restart to prove
	/// the match reloaded once.
	/// </summary>
	static int loads;

	/// <summary>
	/// Pass an earlier prefs path to restart with saved settings. Leaving it null gives a fresh
	/// temp file, so each test starts with empty prefs. Setting the ECHO environment variable turns
	/// on the host's echo.
	/// </summary>
	static void Boot(RuntimePlatform platform, string prefs = null)
	{
		Host.Reset(platform);
		Host.echo = System.Environment.GetEnvironmentVariable("ECHO") != null;
		Host.prefsPath = prefs ?? Path.GetTempFileName();
		loads = 0;
		Host.onLevelLoad = level => { loads++; if (level == 1) BuildLobby(); else if (level >= 5) BuildResult(); };
		FirstScene.Build();
		Host.Frame();
	}

	/// <summary>
	/// The 0.2 seconds let the level-1 load build the lobby before FindObjectOfType looks for it.
	/// </summary>
	static LobbyManager Lobby(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Boot(platform);
		GameManager.instance.LoadScene(1);
		Host.Run(0.2f);
		return (LobbyManager)Object.FindObjectOfType(typeof(LobbyManager));
	}

	/// <summary>
	/// The device plug-in whose vibrator list records each call as text, such as "vibrate 10" or
	/// "stop".
	/// </summary>
	static GSWAndroidPlugIn Device { get { return GSWAndroidPlugIn.getInstance(com.unity3d.player.UnityPlayer.currentActivity); } }

	// GUI positions (GUIRoot's camera at the origin, one unit a pixel) to screen pixels.
	static Vector2 At(float x, float y) { return new Vector2(x + 640, y + 360); }
	/// <summary>
	/// Press, hold 0.1 seconds, release, then 0.1 seconds more, so button handlers see both edges.
	/// </summary>
	static void Click(Vector2 p) { Host.Mouse(p); Host.Run(0.1f); Host.Mouse(p, 0, false); Host.Run(0.1f); }
	static void Tap(Vector2 p) { Host.Touch(0, p, TouchPhase.Began); Host.Frame(0.02f); Host.Touch(0, p, TouchPhase.Ended); Host.Frame(0.02f); Host.Run(0.1f); }
	/// <summary>
	/// Moves in 20 steps of 0.02 seconds each. From (300, 300) to (1000, 300) that is 35 pixels a
	/// step. The pointer holds 0.2 seconds before release, and the wheel gets 0.6 seconds to settle
	/// after it.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to, bool mouse)
	{
		if (mouse) Host.Mouse(from); else Host.Touch(0, from, TouchPhase.Began);
		Host.Frame(0.02f);
		for (int i = 1; i <= 20; i++)
		{
			Vector2 p = Vector2.Lerp(from, to, i / 20f);
			if (mouse) Host.Mouse(p); else Host.Touch(0, p, TouchPhase.Moved);
			Host.Frame(0.02f);
		}
		Host.Run(0.2f, null, 0.02f);
		if (mouse) Host.Mouse(to, 0, false); else Host.Touch(0, to, TouchPhase.Ended);
		Host.Run(0.6f, null, 0.02f);
	}
	static void Escape() { Host.KeyDown(KeyCode.Escape); Host.Frame(); Host.KeyUp(KeyCode.Escape); Host.Frame(); }
	/// <summary>
	/// Reads the alpha of the photo's material colour, which is how the cross-fade shows.
	/// </summary>
	static float Alpha(GameObject photo) { return photo.renderer.material.GetColor("_Color").a; }

	// ---- character select ----

	[Fact]
	public void MouseDragAndArrowsTurnTheWheelAndCrossFadeThePhoto()
	{
		LobbyManager lobby = Lobby();
		PlayerSelect select = lobby.playerSelect;
		GameObject[] photos = select.mainPhoto.photos;
		// The wheel starts on slot 2 of 4, so the local character is IKER_CASILLAS.
		Assert.Equal(2, select.playerIndex);
		Assert.Equal(CharacterType.IKER_CASILLAS, GameManager.instance.localPlayerType);
		Assert.Equal(1f, Alpha(photos[2]));

		// Dragging 700 pixels to the right turns the wheel one slot, to index 1.
		Drag(new Vector2(300, 300), new Vector2(1000, 300), true);
		Assert.Equal(1, select.playerIndex);
		Assert.Equal(CharacterType.LIONEL_MESSI, GameManager.instance.localPlayerType);
		// During the cross-fade only the old and the new photo are active.
		Assert.True(photos[1].activeSelf && photos[2].activeSelf && !photos[0].activeSelf && !photos[3].activeSelf);
		Assert.Equal(1f, Alpha(photos[1]));
		Assert.Equal(0f, Alpha(photos[2]));
		Assert.Contains(GlobalSoundBank.instance.soundScroll, GUIRoot.instance.audio.played);

		Host.Mouse(At(-500, 0));
		Host.Run(0.1f);
		Host.Mouse(At(-500, 0), 0, false);
		// Checked one frame into the fade, so both photos are part-way between 0 and 1.
		Assert.True(Host.RunUntil(() => select.playerIndex == 0, 1f));
		Host.Frame();
		Assert.InRange(Alpha(photos[0]), 0.1f, 0.9f);
		Assert.InRange(Alpha(photos[1]), 0.1f, 0.9f);
		Host.Run(0.5f);
		// Another left arrow wraps from 0 round to 3, and the right arrow brings it back to 0.
		Click(At(-500, 0));
		Host.Run(0.5f);
		Assert.Equal(3, select.playerIndex);
		Assert.Equal(CharacterType.MARIO_GOTZE, GameManager.instance.localPlayerType);
		Assert.Equal(1f, Alpha(photos[3]));
		Click(At(500, 0));
		Host.Run(0.5f);
		Assert.Equal(0, select.playerIndex);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void TouchDragAndTapOnACharacterChooseIt()
	{
		LobbyManager lobby = Lobby(RuntimePlatform.Android);
		PlayerSelect select = lobby.playerSelect;
		// A 120-pixel touch drag is still enough for one slot.
		Drag(new Vector2(300, 300), new Vector2(420, 300), false);
		Assert.Equal(1, select.playerIndex);
		PlayerInfo side = select.player[2];
		// Projects slot 2's character into screen pixels, so the tap hits that character and
		// selects it.
		Vector3 onScreen = lobby.playerSelectWheelControl.currentCamera.WorldToScreenPoint(side.transform.position);
		Tap(onScreen);
		Host.Run(0.5f);
		Assert.Equal(2, select.playerIndex);
		Assert.Equal(side.characterType, GameManager.instance.localPlayerType);
		Assert.Empty(Host.exceptions);
	}

	// ---- settings ----

	[Fact]
	public void SettingsChangeVolumesAndVibrationLiveAndTheNextStartLoadsThem()
	{
		Lobby(RuntimePlatform.Android);
		string prefs = Host.prefsPath;
		SettingManager menu = GUIRoot.instance.menu;
		GalaxySoccerWarsAndroidPlugIn plugIn = GalaxySoccerWarsAndroidPlugIn.instance;
		// The settings button: opening settings pauses the game and blocks quitting.
		Tap(At(300, -300));
		Assert.True(GUIRoot.instance.isSettingsShowing && menu.gameObject.activeSelf);
		Assert.Equal(GameManager.GameState.GAMESTATE_PAUSE, GameManager.instance.state);
		Assert.False(GUIRoot.instance.quitAvaiable);

		// Moving the BGM knob from x 100 to 0 sets 0.5 while the finger is still down; the jukebox
		// volume follows at once.
		Host.Touch(0, At(100, 100), TouchPhase.Began);
		Host.Frame();
		Host.Touch(0, At(0, 100), TouchPhase.Moved);
		Host.Frame();
		Assert.Equal(0.5f, SoundManager.instance.bgmVolume);
		Assert.Equal(0.5f, JukeBox.instance.audio.volume);
		Host.Touch(0, At(0, 100), TouchPhase.Ended);
		Host.Run(0.1f);
		Drag(At(100, 0), At(-50, 0), false);
		Assert.Equal(0.25f, SoundManager.instance.sfxVolume);

		Device.vibrator.Clear();
		// Switching vibration off sends a short pulse and then stop. Switching it back on sends
		// one longer pulse.
		Tap(At(0, -100));
		Assert.False(plugIn.vibrationSwitch);
		Assert.Equal(new[] { "vibrate 10", "stop" }, Device.vibrator);
		Device.vibrator.Clear();
		Tap(At(0, -100));
		Assert.True(plugIn.vibrationSwitch);
		Assert.Equal(new[] { "vibrate 50" }, Device.vibrator);
		Tap(At(-300, -250));
		Assert.Single(Host.openedURLs);

		Escape();
		Assert.False(menu.gameObject.activeSelf || GUIRoot.instance.quitShowing);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, GameManager.instance.state);
		// Prefs are saved as tab-separated lines: a type letter, the key and the value.
		Assert.Contains("f\tBGM Volume\t0.5\n", File.ReadAllText(prefs));
		Assert.Contains("i\tVibration On/Off\t1\n", File.ReadAllText(prefs));
		GUIRoot.instance.ShowMenu();
		Host.Run(0.1f);
		Tap(At(0, -100));
		// The close button at (300, 250) hides settings and saves the vibration switch, now off.
		Tap(At(300, 250));
		Assert.False(GUIRoot.instance.isSettingsShowing);
		Assert.Contains("i\tVibration On/Off\t0\n", File.ReadAllText(prefs));

		// A restart on the same prefs file loads the saved slider values and switch.
		Boot(RuntimePlatform.Android, prefs);
		menu = GUIRoot.instance.menu;
		Assert.Equal(0.5f, menu.bgmSlideBar.value);
		Assert.Equal(0.25f, menu.sfxSlideBar.value);
		Assert.Equal(0.5f, SoundManager.instance.bgmVolume);
		Assert.Equal(0.25f, SoundManager.instance.sfxVolume);
		Assert.False(GalaxySoccerWarsAndroidPlugIn.instance.vibrationSwitch);
		Assert.Empty(Host.exceptions);
	}

	// ---- quit banner ----

	[Fact]
	public void QuitBannerAsksInTheLobbyAndOffersRestartResumeQuitInAMatch()
	{
		Lobby();
		HUIQuitBanner banner = GUIRoot.instance.quit.GetComponent<HUIQuitBanner>();
		GameManager game = GameManager.instance;
		// In the lobby, Escape shows the yes/no pop-up and pauses.
		Escape();
		Assert.True(GUIRoot.instance.quitShowing && banner.popUpBase.yes.gameObject.activeSelf);
		Assert.False(banner.settingAndQuitPopUpBase.gameObject.activeSelf);
		Assert.Equal(GameManager.GameState.GAMESTATE_PAUSE, game.state);
		// The right-hand button dismisses it and resumes; the left-hand one requests quit.
		Click(At(200, -100));
		Assert.False(GUIRoot.instance.quitShowing || banner.gameObject.activeSelf);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, game.state);
		Escape();
		Escape();
		Assert.False(GUIRoot.instance.quitShowing);
		Escape();
		Click(At(-200, -100));
		Assert.True(Host.quitRequested);

		game.LoadScene(2);
		Host.Run(0.1f);
		int matchLoads = loads;
		Escape();
		// In a match, Escape shows the settings-and-quit pop-up instead of the lobby's.
		Assert.True(banner.settingAndQuitPopUpBase.restart.gameObject.activeSelf && !banner.popUpBase.gameObject.activeSelf);
		Host.Run(0.1f);
		// The same BGM slider also works with the mouse, and Resume saves it.
		Host.Mouse(At(100, 100));
		Host.Run(0.1f);
		Host.Mouse(At(0, 100));
		Host.Run(0.1f);
		Host.Mouse(At(0, 100), 0, false);
		Host.Run(0.1f);
		Assert.Equal(0.5f, SoundManager.instance.bgmVolume);
		Click(At(0, -200));
		Assert.False(GUIRoot.instance.quitShowing);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, game.state);
		Assert.Contains("f\tBGM Volume\t0.5\n", File.ReadAllText(Host.prefsPath));

		Escape();
		// Restart reloads level 2, which adds exactly one load.
		Click(At(-300, -200));
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(matchLoads + 1, loads);
		Escape();
		Click(At(300, -200));
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Empty(Host.exceptions);
	}

	// ---- single play from the lobby ----

	[Fact]
	public void SinglePlaySwitchesTheLobbyOffShowsHintsAndLoadingThenLoadsTheMatch()
	{
		LobbyManager lobby = Lobby();
		GameManager game = GameManager.instance;
		AudioSource music = JukeBox.instance.audio;
		Assert.True(music.isPlaying && music.volume == 1f);
		// Single play puts the local character on the left against ALIEN, with no network.
		Click(At(-300, -300));
		Assert.Equal(PlayerInfo.PlayerStand.LEFT_SIDE, game.localPlayerSide);
		Assert.Equal(CharacterType.IKER_CASILLAS, game.leftPlayerType);
		Assert.Equal(CharacterType.ALIEN, game.rightPlayerType);
		Assert.False(game.isNetworkPlay);
		Assert.All(lobby.uis, ui => Assert.False(ui.isOn));
		Assert.True(lobby.mainPanel.isOn);
		Assert.True(Host.RunUntil(() => !lobby.mainPanel.isOn, 1f));
		Assert.All(lobby.uis, ui => Assert.False(ui.gameObject.activeSelf));

		Assert.True(Host.RunUntil(() => lobby.tutorialAttack.enabled, 1f));
		Host.Run(0.3f);
		Assert.True(music.volume < 1f);
		// The first touch swaps the attack hint for the counter hint. Lifting the finger changes
		// nothing, and the next touch hides the hint and stops the music.
		Host.Touch(0, new Vector2(640, 360), TouchPhase.Began);
		Host.Frame();
		Assert.False(lobby.tutorialAttack.enabled);
		Assert.True(lobby.tutorialCounter.enabled);
		Host.Touch(0, new Vector2(640, 360), TouchPhase.Ended);
		Host.Run(0.4f);
		Assert.True(lobby.tutorialCounter.enabled);
		Host.Touch(0, new Vector2(640, 360), TouchPhase.Began);
		Host.Frame();
		Assert.False(lobby.tutorialCounter.enabled);
		Assert.False(music.isPlaying);

		LoadingViewControl view = lobby.loadingView;
		Assert.True(view.GetComponent<TransformSwitch>().isOn);
		Assert.False(lobby.networkLoadingView.gameObject.activeSelf);
		// The loading view shows the photo and name tag at each character's index.
		Assert.True(view.leftSlot.photos[GlobalDictionary.IKER_CASILLAS_INDEX].activeSelf && view.leftName.nameTags[GlobalDictionary.IKER_CASILLAS_INDEX].activeSelf);
		Assert.True(view.rightSlot.photos[GlobalDictionary.ALIEN_INDEX].activeSelf && view.rightName.nameTags[GlobalDictionary.ALIEN_INDEX].activeSelf);
		Assert.False(view.leftSlot.photos[GlobalDictionary.ALIEN_INDEX].activeSelf);
		// The match is still not loaded after 1.9 seconds, and is loaded within 0.3 seconds more.
		Host.Run(1.9f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 2, 0.3f));
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void GroupPlayStartsNetworkPlayOffAndroidAndOnAndroidShowsOkWhenUnsupported()
	{
		LobbyManager lobby = Lobby();
		// Off Android, group play goes straight to network play: the local character stands on the
		// right, with an unknown friend on the left.
		Click(At(0, -300));
		GameManager game = GameManager.instance;
		Assert.True(game.isNetworkPlay && lobby.isGroupPlay);
		Assert.Equal(PlayerInfo.PlayerStand.RIGHT_SIDE, game.localPlayerSide);
		Assert.Equal(CharacterType.UNKNWON_FRIEND, game.leftPlayerType);
		Assert.Equal(CharacterType.IKER_CASILLAS, game.rightPlayerType);
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 3, 15f));
		Assert.True(lobby.networkLoadingView != null && lobby.networkLoadingView.rightSlot.photos[GlobalDictionary.IKER_CASILLAS_INDEX].activeSelf);
		Assert.True(game.isNetworkPlay);

		// On Android groupPlaySupported is left unset here, unlike in LanCopy, so the lobby shows
		// the unsupported pop-up and starts nothing.
		lobby = Lobby(RuntimePlatform.Android);
		Tap(At(0, -300));
		SimplePopUp popUp = GUIRoot.instance.popUp;
		Assert.True(popUp.okAvailable && popUp.text.text.StartsWith("GroupPlay is not supported."));
		Assert.False(lobby.goPlayScene || lobby.blackShade.activeSelf || GameManager.instance.isNetworkPlay);
		Assert.Empty(Host.exceptions);
	}

	// ---- result screen ----

	[Fact]
	public void ResultCountsUpKeepsTheBestScoreAndGoesToLobbyOrRetry()
	{
		Boot(RuntimePlatform.LinuxPlayer);
		GameManager game = GameManager.instance;
		game.leftPlayerResult = new GameManager.GameResult { maxCombo = 12, perfectCount = 7, counter = 3, energy = 40, playScore = 2500, isWon = true };
		PlayerPrefs.SetInt("Best Score", 200000);
		game.LoadScene(5);
		Host.Run(0.5f);
		ResultViewManager result = (ResultViewManager)Object.FindObjectOfType(typeof(ResultViewManager));
		// Halfway through, the counters are still below their final values of 106140 and 40.
		Assert.InRange(int.Parse(result.totalScore.text), 1, 106139);
		Assert.InRange(int.Parse(result.energy.text), 1, 39);
		Host.Run(2.5f);
		Assert.Equal(new[] { "12", "7", "3", "40", "106140" }, new[] { result.maxCombo.text, result.perfectTouch.text, result.counter.text, result.energy.text, result.totalScore.text });
		// The saved best of 200000 beats 106140, so it is kept.
		Assert.Equal("200000", result.bsetScore.text);
		Assert.Equal(200000, PlayerPrefs.GetInt("Best Score"));
		Assert.True(result.youWin.activeSelf && !result.youLose.activeSelf);
		Click(At(-300, -300));
		Assert.Equal(1, Application.loadedLevel);

		game.localPlayerSide = PlayerInfo.PlayerStand.RIGHT_SIDE;
		game.rightPlayerResult = new GameManager.GameResult { maxCombo = 5, counter = 2, energy = 0, playScore = 300 };
		game.isNetworkPlay = true;
		PlayerPrefs.SetInt("Best Score", 0);
		game.LoadScene(6);
		Host.Run(3f);
		result = (ResultViewManager)Object.FindObjectOfType(typeof(ResultViewManager));
		Assert.Equal("1300", result.totalScore.text);
		Assert.Equal(1300, PlayerPrefs.GetInt("Best Score"));
		Assert.True(result.youLose.activeSelf && !result.youWin.activeSelf);
		// In network play, Retry goes to the matching level 3, not to the match.
		Click(At(300, -300));
		Assert.Equal(3, Application.loadedLevel);
		Assert.Empty(Host.exceptions);

		// Quitting writes the new best, and the next start shows it.
		string prefs = Host.prefsPath;
		// Quitting writes the new best of 1300 to the prefs file, and a restart on that file shows
		// it.
		Escape();
		Click(At(-200, -100));
		Assert.True(Host.quitRequested);
		Boot(RuntimePlatform.LinuxPlayer, prefs);
		GameManager.instance.leftPlayerResult = new GameManager.GameResult { playScore = 10 };
		GameManager.instance.LoadScene(5);
		Host.Run(0.5f);
		Assert.Equal("1300", ((ResultViewManager)Object.FindObjectOfType(typeof(ResultViewManager))).bsetScore.text);
		Assert.Empty(Host.exceptions);
	}

	// ---- vibration ----

	[Fact]
	public void VibrationReachesTheDeviceOnlyWhileTheSwitchIsOn()
	{
		Lobby(RuntimePlatform.Android);
		GalaxySoccerWarsAndroidPlugIn plugIn = GalaxySoccerWarsAndroidPlugIn.instance;
		ComboState combo = Combo();
		Assert.True(plugIn.vibrationSwitch && plugIn.hasVibrator);
		// Runs once with the switch on and once with it off.
		for (int on = 1; on >= 0; on--)
		{
			plugIn.vibrationSwitch = on == 1;
			Device.vibrator.Clear();
			Tap(At(500, 0));
			combo.ComboPass(0);
			combo.ComboFail();
			// With the switch on, the arrow tap, the combo pass and the fail together give these
			// five calls in order. With it off, nothing reaches the device.
			Assert.Equal(on == 1 ? new[] { "vibrate 80", "vibrate 50", "vibrate 10", "vibrate [100] -1", "vibrate [1000] -1" } : new string[0], Device.vibrator);
		}
		// Stop reaches the device even though the switch is now off.
		plugIn.StopVibration();
		Assert.Equal(new[] { "stop" }, Device.vibrator);
		Assert.Empty(Host.exceptions);
	}
}
