/*
 * Builds a playable single-play match for tests: Match starts from a fresh first scene, makes the
 * fighter prefabs with Prefabs, and hooks Host.onLevelLoad so that Scene builds the InPlay and
 * camera objects when level 2 loads. It then steps frames until GameManager holds both players.
 * Prefabs and Scene share the fighter array through that hook's closure, so the prefabs exist
 * before the scene that spawns from them. Hud, Set and Get wire HUD components onto InPlayManager
 * fields by reflection, building each field name from a side prefix or suffix. Fighter, Node and
 * Link build each prefab's combo tree, and Link gives a state a single child.
 */
using System;
using UnityEngine;
using State = InputManager.InputState;

/// <summary>
/// Builds a single-play match as scene 2 holds it, on top of the first scene (managers, GUIRoot):
/// InPlayManager with its HUD and the players' positions, CameraManager with SplitViewControl, and
/// the fighter prefabs InPlayManager.playerPrefab spawns, one for each of the first six characters.
/// Every fighter has the same combo tree: Idle (root, TOUCH) -> Up (UP) -> Down (DOWN) -> Shot (end
/// node, shoots), each falling back to Idle; Fever (TOUCH) -> Fever Shot (not counterable, long enough
/// for its ball to land); Defense (loops). Random is seeded, so the CPU side plays the same each run.
/// </summary>
public static class MatchFixture
{
	/// <summary>
	/// Screen points that tests press with Host.Mouse to hold the left counter and defense buttons.
	/// </summary>
	public static readonly Vector2 leftCounterButton = new Vector2(140, 110), leftDefenseButton = new Vector2(140, 210);

	/// Loads scene 2 with the given fighters (the local user on the left) and runs until both are registered.
	/// tune, when given, changes each fighter prefab before the match spawns them.
	public static InPlayManager Match(GlobalDictionary.CharacterType left = GlobalDictionary.CharacterType.CRISTIANO_RONALDO,
		GlobalDictionary.CharacterType right = GlobalDictionary.CharacterType.LIONEL_MESSI, Action<PlayerInfo> tune = null)
	{
		// Resets Host and rebuilds the first scene, so every match starts from fresh managers.
		StartTests.Start();
		// The prefabs are built before the load so that the level-load closure can hand them to
		// Scene.
		GameObject[] fighters = Prefabs(tune);
		GameManager game = GameManager.instance;
		game.leftPlayerType = left;
		game.rightPlayerType = right;
		// Scene runs from the level-load hook, and only for level 2, so the match objects are
		// created as part of that load rather than after it.
		Host.onLevelLoad = level => { if (level == 2) Scene(fighters); };
		// Seeded after Start and before LoadScene, so random draws made during and after the load
		// repeat from run to run.
		UnityEngine.Random.seed = 7;
		game.LoadScene(2);
		// Waits at most one second of frames for both players to be registered.
		Host.RunUntil(() => game.leftPlayer != null && game.rightPlayer != null, 1f);
		return InPlayManager.instance;
	}

	/// Fills the effect bank with blanks and builds the fighter prefabs (tune, when given, changes each).
	public static GameObject[] Prefabs(Action<PlayerInfo> tune = null)
	{
		// Only public fields are seen, because GetFields is called without flags; each field of
		// type GameObject gets a blank object named after the field, which is why effects show up
		// later under names such as "effectBallCrash(Clone)".
		GlobalEffectBank effects = GlobalEffectBank.instance;
		foreach (System.Reflection.FieldInfo f in typeof(GlobalEffectBank).GetFields())
			if (f.FieldType == typeof(GameObject)) f.SetValue(effects, Host.Asset(() => new GameObject(f.Name)));
		// effectBallCombo is an array, so the GameObject type filter skips it; it gets a one-item
		// array that reuses the spawn blank.
		effects.effectBallCombo = new GameObject[] { effects.effectBallSpawn };
		// One physics ball prefab, tagged "Ball" and with a 0.25 radius, is shared by all six
		// fighters.
		GameObject ball = Host.Asset(() => new GameObject("Physics Ball", typeof(Rigidbody), typeof(SphereCollider), typeof(BallAttack)));
		ball.tag = "Ball";
		((SphereCollider)ball.collider).radius = 0.25f;
		GameObject[] fighters = new GameObject[6];
		for (int i = 0; i < fighters.Length; i++)
		{
			// The fighters are ordered by GetCharacterType(i) for i from 0 to 5; tune then edits
			// each PlayerInfo, so every copy spawned from that prefab carries the change.
			fighters[i] = Host.Asset(() => Fighter(GlobalDictionary.GetCharacterType(i), ball));
			if (tune != null) tune(fighters[i].GetComponent<PlayerInfo>());
		}
		return fighters;
	}

	/// Builds what the match scene holds (scene 2, and scene 4 for network play).
	public static void Scene(GameObject[] fighters)
	{
		GameObject scene = FirstScene.Node("InPlay", null);
		InPlayManager inPlay = scene.AddComponent<InPlayManager>();
		inPlay.sfx = scene.AddComponent<AudioSource>();
		inPlay.playerPrefab = fighters;
		// The players face each other: the left one stands at x -10 and is turned +90 degrees
		// about y, so it faces +x; the right one stands at x 10, turned -90, so it faces -x.
		inPlay.leftPlayerPosition = FirstScene.Node("Left Position", scene, -10, 0).transform;
		inPlay.leftPlayerPosition.rotation = Quaternion.Euler(0, 90, 0);
		inPlay.rightPlayerPosition = FirstScene.Node("Right Position", scene, 10, 0).transform;
		inPlay.rightPlayerPosition.rotation = Quaternion.Euler(0, -90, 0);
		// Ten root objects, "Digit 0" to "Digit 9", form one digit set that both timer counters
		// share.
		GameObject[] digits = Host.Asset(() => Slots("Digit", null, 10));
		inPlay.timer = FirstScene.Node("Timer", scene, 0, 320).AddComponent<TimerControl>();
		inPlay.timer.digit10 = FirstScene.Node("Tens", inPlay.timer.gameObject, -20).AddComponent<DigitCounter>();
		inPlay.timer.digit1 = FirstScene.Node("Units", inPlay.timer.gameObject, 20).AddComponent<DigitCounter>();
		inPlay.timer.digit10.digit = inPlay.timer.digit1.digit = digits;
		// Only Ready starts on; the other banners start off.
		inPlay.ready = Switch("Ready", scene, true);
		inPlay.go = Switch("Go", scene, false);
		inPlay.youWin = Switch("You Win", scene, false);
		inPlay.youLose = Switch("You Lose", scene, false);
		inPlay.gameOver = Switch("Game Over", scene, false);
		// The end banners also start inactive; the tests later check that the result banner has
		// become active.
		foreach (TransformSwitch banner in new[] { inPlay.youWin, inPlay.youLose, inPlay.gameOver }) banner.gameObject.SetActive(false);
		// side is lowercase for field prefixes (leftScore) and Side is capitalised for suffixes
		// (counterButtonLeft); the two HUDs sit 500 to either side of centre.
		Hud(inPlay, "left", "Left", -500);
		Hud(inPlay, "right", "Right", 500);

		GameObject cameras = FirstScene.Node("Cameras", null);
		SplitViewControl split = cameras.AddComponent<SplitViewControl>();
		// Viewport fractions: each half covers half the width, and the disappear rects are
		// zero-width strips at the left edge (x 0) and the right edge (x 1).
		split.leftHalf = new Rect(0, 0, 0.5f, 1);
		split.rightHalf = new Rect(0.5f, 0, 0.5f, 1);
		split.leftDisappear = new Rect(0, 0, 0, 1);
		split.rightDisappear = new Rect(1, 0, 0, 1);
		split.fullScreen = new Rect(0, 0, 1, 1);
		cameras.AddComponent<CameraManager>().splitControl = split;
		// Both roots are activated only after every field on them has been set.
		scene.SetActive(true);
		cameras.SetActive(true);
	}

	/// <summary>
	/// Called once per side; for example "left" and "Left" give leftEnergyGuage, leftFeverGuageBar,
	/// counterButtonLeft and comboCountLeft.
	/// </summary>
	static void Hud(InPlayManager inPlay, string side, string Side, float x)
	{
		GameObject hud = FirstScene.Node(Side + " HUD", inPlay.gameObject, x, 0);
		Set(inPlay, side + "EnergyGuage", Gauge("Energy", hud, 300));
		Set(inPlay, side + "FeverGuageBar", Gauge("Fever", hud, 260));
		Set(inPlay, side + "HitReactionUI", hud.AddComponent<HitReactionUI>());
		Set(inPlay, side + "Score", hud.AddComponent<GUIText>());
		Set(inPlay, "counterButton" + Side, FirstScene.Button<HUIButton>("Counter", hud, 0, -250));
		Set(inPlay, "defenseButton" + Side, FirstScene.Button<HUIButton>("Defense", hud, 0, -150));
		Set(inPlay, side + "PlayerPhoto", FirstScene.Node("Photo", hud).AddComponent<PhotoSlot>());
		((PhotoSlot)Get(inPlay, side + "PlayerPhoto")).photos = Slots("Photo", hud, 6);
		Set(inPlay, side + "PlayerNameTag", FirstScene.Node("Name Tag", hud).AddComponent<NameTagSlot>());
		((NameTagSlot)Get(inPlay, side + "PlayerNameTag")).nameTags = Slots("Name", hud, 6);
		ComboCountUI count = FirstScene.Node("Combo Count", hud).AddComponent<ComboCountUI>();
		// The combo counter uses its own transform as its effect point.
		count.effectPoint = count.transform;
		Set(inPlay, "comboCount" + Side, count);
	}

	/// <summary>
	/// Type.GetField returns null for a name it can't find, so a misspelt field name throws a
	/// NullReferenceException here.
	/// </summary>
	static void Set(object o, string field, object value) { o.GetType().GetField(field).SetValue(o, value); }
	static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }

	static HUIGuageHorizontal Gauge(string name, GameObject parent, float y)
	{
		HUIGuageHorizontal gauge = FirstScene.Node(name, parent, 0, y).AddComponent<HUIGuageHorizontal>();
		// guageTarget points at the fill child, not at the gauge object.
		gauge.guageTarget = FirstScene.Node(name + " Fill", gauge.gameObject, 0, 0, 300, 20).transform;
		gauge.guageTarget.gameObject.AddComponent<MeshRenderer>();
		return gauge;
	}

	static GameObject[] Slots(string name, GameObject parent, int count)
	{
		GameObject[] slots = new GameObject[count];
		// With no parent the slots are plain root objects, as used for the digit set; otherwise
		// they are named children of parent, for example "Photo 0" to "Photo 5".
		for (int i = 0; i < count; i++) slots[i] = parent == null ? new GameObject(name + " " + i) : FirstScene.Node(name + " " + i, parent);
		return slots;
	}

	static TransformSwitch Switch(string name, GameObject parent, bool on)
	{
		TransformSwitch s = FirstScene.Node(name, parent).AddComponent<TransformSwitch>();
		// The on position is 100 units above the switch's origin.
		s.onPosition = new Vector3(0, 100, 0);
		s.isOn = on;
		return s;
	}

	/// <summary>
	/// Frames are counted at 60 per second: 80 frames give about 1.33 s and 120 frames give 2 s.
	/// </summary>
	public static AnimationClip Clip(string name, int frames) { return new AnimationClip { name = name, length = frames / 60f }; }

	/// A fighter prefab: PlayerInfo, its animation body and combo tree, ball, ship, camera, counter system and SFX player.
	static GameObject Fighter(GlobalDictionary.CharacterType type, GameObject physicsBall)
	{
		GameObject root = new GameObject(type.ToString());
		PlayerInfo p = root.AddComponent<PlayerInfo>();
		p.characterType = type;

		GameObject body = FirstScene.Node("Animation Body", root);
		p.animationBody = body.AddComponent<Animation>();
		BaseAnimationBody bones = body.AddComponent<BaseAnimationBody>();
		bones.ball = FirstScene.Node("Ball Bone", body, 0, 0.3f).transform;
		// This overrides the placed position, putting the ball bone 0.3 up and 0.8 forward.
		bones.ball.localPosition = new Vector3(0, 0.3f, 0.8f);
		bones.center = FirstScene.Node("Center", body, 0, 1).transform;
		bones.kickFoot = FirstScene.Node("Foot", body, 0.2f, 0.1f).transform;

		// The counter body source is a separate root object, not a child of the fighter, and
		// carries its own foot bone.
		GameObject shadow = new GameObject("Counter Body Source", typeof(Animation), typeof(BaseAnimationBody));
		shadow.GetComponent<BaseAnimationBody>().kickFoot = FirstScene.Node("Foot", shadow, 0.2f, 0.1f).transform;
		p.shadowBodySource = shadow;
		p.counterBodySetting.counterClip = Clip("Counter", 80);

		p.myBall = FirstScene.Node("Ball", root).AddComponent<BallController>();
		p.myBall.player = p;
		p.myBall.animationBall = FirstScene.Node("Ball Mesh", p.myBall.gameObject);
		p.myBall.animationBall.AddComponent<MeshRenderer>();
		p.myBall.physicsBallPrefab = physicsBall;

		p.mySpaceShip = FirstScene.Node("Space Ship", root).AddComponent<SpaceShip>();
		p.mySpaceShip.player = p;
		p.mySpaceShip.tag = "SpaceShip";
		p.mySpaceShip.gameObject.AddComponent<SphereCollider>();

		GameObject view = FirstScene.Node("Camera", root, 2, 3);
		p.myCamera = view.AddComponent<Camera>();
		p.cameraControl = view.AddComponent<CameraControl>();
		p.cameraControl.player = p;
		p.cameraControl.cameraBody = p.myCamera;
		p.cameraShake = view.AddComponent<Shake>();

		p.counterSystem = FirstScene.Node("Counter System", root).AddComponent<CounterSystem>();
		p.counterSystem.player = p;
		p.counterSystem.counterCameraView = FirstScene.Node("Counter View", p.counterSystem.gameObject, 3, 2).AddComponent<Camera>();
		p.sfxPlayer = FirstScene.Node("SFX", root).AddComponent<SFXPlayer>();
		p.sfxPlayer.player = p;

		GameObject combo = FirstScene.Node("Combo", root);
		p.comboSystem = combo.AddComponent<ComboSystem>();
		p.comboSystem.player = p;
		// Arguments are the name, the end frame, the impact frame and the fallback state; Up and
		// Down have their impact at frame 20 of 40, while Idle's fallback starts as null because
		// Idle does not exist yet.
		ComboState idle = Node(p, "Idle", 60, 0, null), up = Node(p, "Up", 40, 20, idle), down = Node(p, "Down", 40, 20, idle), shot = Node(p, "Shot", 30, 0, idle);
		ComboState fever = p.feverRoot = Node(p, "Fever", 60, 30, idle), feverShot = Node(p, "Fever Shot", 120, 0, idle);
		// Defense is also the fever-defense root; with no Link it has no children to choose from.
		ComboState defense = p.feverDefenseRoot = Node(p, "Defense", 120, 0, null);
		idle.isRootNode = true;
		defense.defaultNext = defense;
		// Idle can only be its own fallback once it exists, so the fallback is set here rather
		// than in Node.
		idle.defaultNext = idle;
		defense.failCheck = defense.timeOutCheck = false;
		shot.isShoot = feverShot.isShoot = true;
		// Both shots fire at frame 10 with damage 2, so a hit takes a shield from 100 to 98.
		shot.shootingFrame = feverShot.shootingFrame = 10;
		shot.shootDamage = feverShot.shootDamage = 2;
		feverShot.isCounterable = false;
		Link(idle, State.TOUCH, up);
		Link(up, State.UP, down);
		Link(down, State.DOWN, shot);
		Link(fever, State.TOUCH, feverShot);
		return root;
	}

	static ComboState Node(PlayerInfo p, string name, int endFrame, int impactFrame, ComboState next)
	{
		GameObject combo = p.comboSystem.gameObject;
		// Idle is taken from the Combo object itself; every other state becomes a child node named
		// after the state.
		ComboState s = name == "Idle" ? combo.GetComponent<ComboState>() : FirstScene.Node(name, combo).AddComponent<ComboState>();
		s.player = p;
		s.comboAnimation = Clip(name, endFrame);
		s.endFrame = endFrame;
		s.impactFrame = impactFrame;
		// The transition starts 10 frames before the end, for example at frame 30 for Up's 40.
		s.transitionStartFrame = endFrame - 10;
		s.defaultNext = next;
		// A state that never passes through Link keeps this empty child list and so accepts no
		// input.
		s.nodes = new ComboState.ChildrenNode[0];
		return s;
	}

	static void Link(ComboState from, State input, ComboState to)
	{
		// The child list is replaced, not extended, so a second Link on the same state drops the
		// first child.
		from.nodes = new ComboState.ChildrenNode[] { new ComboState.ChildrenNode { input = input, childNode = to } };
	}
}
