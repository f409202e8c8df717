/*
 * Builds the first scene's three root objects in code: the managers, GUIRoot with its camera,
 * menus and pop-ups, and the title. Node is the helper that Button, SlideBar and PopUp all build
 * on. A root made with a null parent starts inactive, and children are attached beneath it, so
 * nothing under a root wakes while the builders wire their inspector fields. Build then switches
 * the roots on: managers first, then GUIRoot, then the title.
 */
using UnityEngine;

/// <summary>
/// Builds what the first scene holds, as the editor would: the persistent managers, GUIRoot with its
/// camera, settings menu, pop-up and quit banner, and the title. Objects are built inactive, their inspector
/// fields set, then switched on, so Awake sees the fields as Unity's loader would.
/// </summary>
public static class FirstScene
{
	public static GameObject Node(string name, GameObject parent, float x = 0, float y = 0, float width = 1, float height = 1)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		// Width and height are applied as local scale, not as a size; Button's images, for
		// example, get scale 100 by 50 on a button of scale 1.
		go.transform.localScale = new Vector3(width, height, 1);
		return go;
	}

	public static T Button<T>(string name, GameObject parent, float x, float y) where T : HUIButton
	{
		T button = Node(name, parent, x, y).AddComponent<T>();
		button.buttonImg = Node(name + " Image", button.gameObject, 0, 0, 100, 50);
		button.pressedImg = Node(name + " Pressed", button.gameObject, 0, 0, 100, 50);
		return button;
	}

	public static HUISlideBar SlideBar(string name, GameObject parent, float y)
	{
		GameObject bar = Node(name, parent, 0, y);
		HUISlideBar slide = bar.AddComponent<HUISlideBar>();
		slide.guageFill = Node("Fill", bar, 0, 0, 200, 20).AddComponent<HUISetUV>();
		// The tip sits at x 100, half of the fill's 200 width.
		slide.endTip = Node("Tip", bar, 100, 0).AddComponent<HUISetUV>();
		slide.guage = bar.AddComponent<HUIGuageHorizontal>();
		slide.guage.guageTarget = Node("Gauge", bar).transform;
		slide.guage.guageTarget.gameObject.AddComponent<Renderer>();
		return slide;
	}

	public static SimplePopUp PopUp(string name, GameObject parent)
	{
		SimplePopUp popUp = Node(name, parent).AddComponent<SimplePopUp>();
		popUp.text = popUp.gameObject.AddComponent<GUIText>();
		popUp.yes = Button<HUIButton>("Yes", popUp.gameObject, -200, -100);
		popUp.no = Button<HUIButton>("No", popUp.gameObject, 200, -100);
		popUp.ok = Button<HUIButton>("OK", popUp.gameObject, 0, -100);
		popUp.restart = Button<HUIButton>("Restart", popUp.gameObject, -300, -200);
		popUp.resume = Button<HUIButton>("Resume", popUp.gameObject, 0, -200);
		popUp.quit = Button<HUIButton>("Quit", popUp.gameObject, 300, -200);
		foreach (HUIButton b in popUp.GetComponentsInChildren<HUIButton>()) b.workingAtPasue = true;
		return popUp;
	}

	public static void Build()
	{
		GameObject managers = Node("Managers", null);
		managers.AddComponent<GameManager>().gameName = "Soccer Combo";
		managers.AddComponent<DisplayManager>();
		SoundManager sound = managers.AddComponent<SoundManager>();
		sound.mute = false;
		// Four sources, so that slots 1 and 2 (SFXType.USER_SFX and ENEMY_SFX) and slot 3
		// (BackgroundGameSound.InPlay) are in range.
		sound.sfxAudio = new AudioSource[] { Node("SFX 0", managers).AddComponent<AudioSource>(), Node("SFX 1", managers).AddComponent<AudioSource>(), Node("SFX 2", managers).AddComponent<AudioSource>(), Node("SFX 3", managers).AddComponent<AudioSource>() };
		GlobalSoundBank bank = managers.AddComponent<GlobalSoundBank>();
		// Gives each public AudioClip field of GlobalSoundBank a 2-second clip named after the
		// field, so no single clip the bank holds is null; fields of other types, such as arrays
		// of clips, are left as they are.
		foreach (System.Reflection.FieldInfo f in typeof(GlobalSoundBank).GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(bank, AudioClip.Create(f.Name, 2f));
		managers.AddComponent<GlobalEffectBank>();
		managers.AddComponent<GalaxySoccerWarsAndroidPlugIn>();
		Node("Debug", managers).AddComponent<DebugManager>();
		Node("Juke Box", managers).AddComponent<JukeBox>();
		GameObject touchEffect = Host.Asset(() => new GameObject("Touch Effect"));
		touchEffect.AddComponent<DestroyAfter>();
		Node("Input", managers).AddComponent<SimpleGameInput>().touchEffect = touchEffect;

		GameObject gui = Node("GUIRoot", null);
		GUIRoot root = gui.AddComponent<GUIRoot>();
		gui.AddComponent<AudioSource>();
		root.guiView = Node("GUI Camera", gui).AddComponent<Camera>();
		// Orthographic, so GUI objects keep their size whatever their distance from the camera.
		root.guiView.orthographic = true;
		root.guiView.gameObject.AddComponent<GUILayer>();
		root.splash = Node("Splash", gui);
		root.pause = Node("Pause", gui);

		SettingManager menu = root.menu = Node("Settings", gui).AddComponent<SettingManager>();
		menu.bgmSlideBar = SlideBar("BGM", menu.gameObject, 100);
		menu.sfxSlideBar = SlideBar("SFX", menu.gameObject, 0);
		menu.vibrationButton = Button<HUIOnOffSwitch>("Vibration", menu.gameObject, 0, -100);
		menu.licenseButton = Button<HUIButton>("License", menu.gameObject, -300, -250);
		menu.exitButton = Button<HUIButton>("Exit", menu.gameObject, 300, 250);
		foreach (HUIButton b in new HUIButton[] { menu.vibrationButton, menu.licenseButton, menu.exitButton }) b.workingAtPasue = true;

		root.popUp = PopUp("PopUp", gui);

		// The quit screen, stored inactive: a yes/no pop-up, and a match pop-up with sliders and the vibration switch.
		GameObject quit = root.quit = Node("Quit", gui);
		HUIQuitBanner banner = quit.AddComponent<HUIQuitBanner>();
		banner.popUpBase = PopUp("Exit PopUp", quit);
		// The match pop-up is both banner.settingAndQuitPopUpBase and the parent that its sliders
		// and switch are built under.
		GameObject match = (banner.settingAndQuitPopUpBase = PopUp("Match PopUp", quit)).gameObject;
		banner.bgmSlideBar = SlideBar("BGM", match, 100);
		banner.sfxSlideBar = SlideBar("SFX", match, 0);
		banner.vibrationButton = Button<HUIOnOffSwitch>("Vibration", match, 0, -100);
		banner.vibrationButton.workingAtPasue = true;
		// match is switched off on its own as well as through quit, so turning quit on later still
		// leaves match hidden until match itself is activated.
		match.SetActive(false);
		quit.SetActive(false);

		GameObject title = Node("Title", null);
		title.AddComponent<TitleManager>().titleScreen = title.AddComponent<GUITexture>();

		// Activation order sets Awake order: the managers wake before GUIRoot, and both wake
		// before the title.
		managers.SetActive(true);
		gui.SetActive(true);
		title.SetActive(true);
	}
}
