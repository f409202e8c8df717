/*
 * Tests the game's editor tools and screen widgets by driving them through a scripted Host. Each
 * test first resets the Host to a platform and builds GameObjects and components with the small
 * helpers below. It then steps time with Host.Frame or Host.Run and checks the resulting state.
 * Input from Host.Touch, Host.Mouse and Host.KeyDown is queued between steps, so the order of feed
 * and step calls decides what a component sees on each frame. The pixel expectations work out for
 * a 1280 by 720 screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The editor tools, run as the editor runs them (Application.isPlaying false), and the widgets.
public class WidgetTests
{
	/// <summary>
	/// Echo is switched off after the reset, so each test starts quiet on the chosen platform,
	/// LinuxPlayer unless another is passed.
	/// </summary>
	static void Reset(RuntimePlatform platform = RuntimePlatform.LinuxPlayer) { Host.Reset(platform); Host.echo = false; }
	/// <summary>
	/// Used by the tests whose components act on inspector flags such as makeNow, buildNow or
	/// flipNow.
	/// </summary>
	static void Editor() { Reset(RuntimePlatform.WindowsEditor); Host.SetPlatform(RuntimePlatform.WindowsEditor, false); }
	/// <summary>
	/// Every call makes a new GameObject. When a parent is given it is attached before the
	/// component is added.
	/// </summary>
	static T Make<T>(string name, GameObject parent = null) where T : Component { GameObject go = new GameObject(name); if (parent != null) go.transform.parent = parent.transform; return go.AddComponent<T>(); }
	/// <summary>
	/// Position is the widget's centre and scale its size, both as screen fractions. On 1280 by
	/// 720, (0.8, 0.2, 0.1, 0.1) gives width 128, height 72 and corner (1024-64, 144-36) = (960,
	/// 108).
	/// </summary>
	static GUITexture Gui(string name, float x, float y, float w, float h)
	{
		GUITexture t = Make<GUITexture>(name);
		t.transform.localPosition = new Vector3(x, y, 0);
		t.transform.localScale = new Vector3(w, h, 1);
		return t;
	}
	static Texture2D Tex(string name, int w, int h, Color c)
	{
		Texture2D t = new Texture2D(w, h) { name = name };
		// Every pixel gets the same colour, so GetPixel reads c anywhere unless a pixel is
		// overwritten later, as the ring's corner is.
		t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
		return t;
	}
	/// <summary>
	/// Matches names exactly, so tests count instantiated copies by their "(Clone)" suffix.
	/// </summary>
	static GameObject[] Clones(string name) { return Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == name).ToArray(); }

	[Fact]
	public void AtlasMakerTrimsSizesAndWritesAtlasAndRects()
	{
		Editor();
		// A fresh temporary folder as the data path makes ui.png and ui.txt the only files the
		// maker could have written there.
		string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		Host.SetDataPath(dir);
		AtlasMaker maker = Make<AtlasMaker>("Atlas");
		Texture2D a = Tex("a", 64, 32, Color.red), b = Tex("b", 32, 32, Color.blue);
		// The null entry is there for the trim step to remove.
		maker.textures = new[] { a, null, b };
		maker.size = 128;
		maker.newFileName = "ui";
		// Each flag is set before its own frame, so trimming happens before sizing and building
		// run together on the last frame.
		Host.Frame();
		maker.trimTextureArray = true;
		Host.Frame();
		maker.calculateSize = maker.makeNow = true;
		Host.Frame();
		// Trimming drops the null and keeps the remaining textures in their order.
		Assert.Equal(new[] { a, b }, maker.textures);
		Assert.Equal(55, maker.widthRecommanded);
		byte[] png = File.ReadAllBytes(Path.Combine(dir, "ui.png"));
		// The first four bytes are the PNG signature. Bytes 16 to 23 are the IHDR width and height
		// as big-endian integers: 128, the requested size, and 32, the tallest texture.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 0, 128, 0, 0, 0, 32 }, png.Take(4).Concat(png.Skip(16).Take(8)).ToArray());
		// Each line holds the name, the pixel size, then x, y, width and height as fractions of
		// 128 by 32. For b, 66/128 = 0.515625 and 32/128 = 0.25, which leaves a two-pixel gap
		// after a's 64 columns.
		Assert.Equal(new[] { "a[:::]64 32 0 0 0.5 1", "b[:::]32 32 0.515625 0 0.25 1" }, File.ReadAllLines(Path.Combine(dir, "ui.txt")));
		// Column 66 is b's first column, so a blue pixel there confirms the gap.
		Assert.Equal(Color.blue, maker.newTexture.GetPixel(66, 10));
		MemoryStream rows = new MemoryStream();
		// In PNG, the 8-byte signature and the 25-byte IHDR chunk end at byte 33. The next chunk's
		// length is at bytes 33 to 36, its type at 37 to 40 and its data from 41. Skipping the
		// 2-byte zlib header gives 43, and subtracting 6 drops that header and the 4-byte Adler-32
		// trailer. This holds only when that chunk is the single IDAT and is shorter than 65536
		// bytes.
		using (var inflate = new System.IO.Compression.DeflateStream(new MemoryStream(png, 43, (png[35] << 8 | png[36]) - 6), System.IO.Compression.CompressionMode.Decompress)) inflate.CopyTo(rows);
		// Each decoded row is one filter byte plus 128 × 4 RGBA bytes, 513 in all. PNG rows run
		// top to bottom while texture y runs bottom up, so texture row 10 is PNG row 31 - 10. The
		// raw bytes match blue only if that row uses filter type zero.
		Assert.Equal(new byte[] { 0, 0, 255, 255 }, rows.ToArray().Skip((31 - 10) * 513 + 1 + 66 * 4).Take(4).ToArray());
	}

	[Fact]
	public void AnimationFrameViewerStepsFramesAndProgression()
	{
		Editor();
		Animation body = Make<Animation>("Body");
		AnimationFrameViewer viewer = body.gameObject.AddComponent<AnimationFrameViewer>();
		viewer.body = body;
		viewer.bodyAnimationClip = new AnimationClip { name = "kick", length = 1f };
		viewer.frame = 30;
		Host.Frame();
		// A one-second clip yields 60 frames, so frame 30 gives progression 30/60 = 0.5.
		Assert.Equal(60, viewer.maxFrame);
		Assert.Equal(0.5f, viewer.progression, 4);
		viewer.increaseFrame = true;
		Host.Frame();
		Assert.Equal(31, viewer.frame);
		viewer.frame = 80;
		Host.Frame();
		// Frame 80 is past the end and is held at the last frame, 59.
		Assert.Equal(59, viewer.frame);
		viewer.useProgressionBar = true;
		viewer.progression = 0.76f;
		Host.Frame();
		// With the bar in charge, progression drives the frame: 0.76 × 60 = 45.6, which lands on
		// 45.
		Assert.Equal(45, viewer.frame);
		// Four frames have run, and the clip was sampled on each rather than played.
		Assert.Equal(4, body.sampled);
		Assert.False(body.isPlaying);
	}

	[Fact]
	public void PlayerInfoBuildsBodiesAndSetsThePlayerUp()
	{
		Editor();
		GameObject asset = Host.Asset(() =>
		{
			BaseAnimationBody b = Make<BaseAnimationBody>("Body");
			b.gameObject.AddComponent<Animation>();
			b.ball = FirstScene.Node("Ball Bone", b.gameObject, 0, 1).transform;
			b.center = FirstScene.Node("Center", b.gameObject, 0, 2).transform;
			b.headRenderer = Make<Renderer>("Head", b.gameObject);
			b.bodyRenderer = Make<Renderer>("Torso", b.gameObject);
			return b.gameObject;
		});
		GameObject p = FirstScene.Node("Player", null);
		p.transform.position = new Vector3(5, 0, 0);
		PlayerInfo info = p.AddComponent<PlayerInfo>();
		info.baseAnimationBody = info.shadowBodySource = asset;
		info.myBall = Make<BallController>("Ball");
		info.mySpaceShip = Make<SpaceShip>("Ship");
		NextComboIndicator one = info.comboIndicator1Way = Make<NextComboIndicator>("1Way"), three = info.comboIndicator3Way = Make<NextComboIndicator>("3Way");
		info.myCamera = Make<Camera>("Camera");
		ZoomLockOn zoom = info.myCamera.gameObject.AddComponent<ZoomLockOn>();
		info.comboSystem = Make<ComboSystem>("Combo");
		info.comboSystem.root = info.comboSystem.GetComponent<ComboState>();
		info.comboSystem.root.comboAnimation = new AnimationClip { name = "idle", length = 1f };
		p.SetActive(true);
		Host.Frame();
		info.buildNow = true;
		Host.Frame();
		// A second build must replace the first, not add to it. The child list below therefore
		// expects exactly three children.
		info.buildNow = true;
		Host.Frame();

		Assert.Equal(new[] { "Animation Body", "1Way_Combo Indicator Body", "3Way_Combo Indicator Body" }, p.transform.Cast<Transform>().Select(t => t.name));
		Assert.True(info.animationBody.gameObject == p.transform.GetChild(0).gameObject && info.animationShadow.targetSource == asset);
		BaseAnimationBody main = info.animationBody.GetComponent<BaseAnimationBody>(), ind = one.myAnimation.GetComponent<BaseAnimationBody>();
		Assert.True(info.myBall.transform.parent == main.ball && info.mySpaceShip.transform.parent == main.center);
		// The ball sits on the bone built at 0, 1 in the asset, moved by the player's x of 5.
		Assert.Equal(new Vector3(5, 1, 0), info.myBall.transform.position);
		Assert.True(one.myAnimation.name == "1Way_Combo Indicator Body" && one.target == ind.ball && three.myAnimation.name == "3Way_Combo Indicator Body");
		// Indicator copies hide their head and body renderers, while the main body keeps its head
		// visible.
		Assert.False(ind.headRenderer.enabled || ind.bodyRenderer.enabled || !main.headRenderer.enabled);
		Assert.True(info.myBall.player == info && info.mySpaceShip.player == info && one.player == info && zoom.ball == info.myBall.transform);
		// One-way mode is on at first, so the one-way indicator is the active choice. Both
		// indicator objects stay inactive after setup.
		Assert.True(info.comboIndicator == one && !one.gameObject.activeSelf && !three.gameObject.activeSelf);
		// Each copy was sampled once to pose it, and the main body holds no clips.
		Assert.True(info.animationBody.sampled == 1 && info.animationBody.GetClipCount() == 0 && one.myAnimation.sampled == 1);

		info.isOneWayMode = false;
		info.myBall.transform.parent = null;
		info.setUpNow = true;
		Host.Frame();
		// Setup alone, without a rebuild, switches to the three-way indicator, puts the ball back
		// on the bone and samples again.
		Assert.True(info.comboIndicator == three && info.myBall.transform.parent == main.ball && info.animationBody.sampled == 2);

		// An instance off play (a preview) needs no ball.
		info.isInPlay = false;
		info.myBall = null;
		info.buildNow = true;
		Host.Frame();
		// A rebuild with no ball still makes a new body, and no exception is recorded.
		Assert.True(info.animationBody != main.GetComponent<Animation>() && info.animationBody.name == "Animation Body");
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void DigitCounterLaysOutDigitsInTheEditor()
	{
		Editor();
		// Digit 1 is built half as wide as the others, so the layout checks below can tell widths
		// apart.
		GameObject[] digits = Host.Asset(() => Enumerable.Range(0, 10).Select(i => FirstScene.Node("D" + i, null, 0, 0, i == 1 ? 0.5f : 1f)).ToArray());
		DigitCounter counter = Make<DigitCounter>("Counter");
		counter.digit = digits;
		counter.transform.position = new Vector3(10, 0, 0);
		Host.Frame();
		counter.countForDebug = 105;
		Host.Frame();
		Assert.Equal(1, counter.transform.childCount);
		Transform[] shown = counter.anchor.transform.Cast<Transform>().ToArray();
		Assert.Equal(new[] { "D1(Clone)", "D0(Clone)", "D5(Clone)" }, shown.Select(t => t.name));
		// Left-aligned from x = 10, each digit is centred on its running left edge plus half its
		// width. That gives 10 + 0.25, then 10.5 + 0.5, then 11.5 + 0.5.
		Assert.Equal(new[] { 10.25f, 11f, 12f }, shown.Select(t => t.position.x));
		counter.leftAlign = false;
		counter.countForDebug = -7;
		Host.Frame();
		Assert.Equal(1, counter.transform.childCount);
		// Right-aligned, the single width-1 digit for -7 ends at x = 10, so its centre is 9.5. The
		// sign adds no child.
		Assert.Equal(9.5f, counter.anchor.transform.GetChild(0).position.x);
		Assert.Equal(1, counter.anchor.transform.childCount);
	}

	[Fact]
	public void GuagedTouchButtonPressesWhenFullAndDrawsItsCoverWhenNot()
	{
		Reset(RuntimePlatform.Android);
		GuagedTouchButton button = Make<GuagedTouchButton>("Fever");
		button.buttonImg = Gui("Up", 0.8f, 0.2f, 0.1f, 0.1f);
		button.pressedImg = Gui("Down", 0.8f, 0.2f, 0.1f, 0.1f);
		button.guagingImg = Tex("ring", 8, 8, Color.white);
		button.guagingImg.SetPixel(7, 7, Color.clear);
		button.coverColor = Color.red;
		button.assignedKey = KeyCode.Space;
		Host.Frame();
		// See Gui above for how 0.8, 0.2, 0.1, 0.1 becomes this rect.
		Assert.Equal(new Rect(960, 108, 128, 72), button.GetButtonRect());
		// (1000, 140) lies inside x 960 to 1088 and y 108 to 180.
		Host.Touch(0, new Vector2(1000, 140), TouchPhase.Began);
		Host.Frame();
		Assert.True(button.pressed && button.pressedImg.gameObject.activeSelf && !button.buttonImg.gameObject.activeSelf);
		Host.Touch(0, new Vector2(1000, 140), TouchPhase.Ended);
		Host.Frame();
		// The second frame lets the release show up in pressed and the images.
		Host.Frame();
		Assert.True(!button.pressed && button.buttonImg.gameObject.activeSelf && button.releaseCount == button.pressCount);
		// A touch at x = 500 is outside the rect and must not press.
		Host.Touch(1, new Vector2(500, 140), TouchPhase.Began);
		Host.Frame();
		Assert.False(button.pressed);
		Host.KeyDown(KeyCode.Space);
		Host.Frame();
		Assert.True(button.pressed);

		button.guage = 0.25f;
		GUI.drawnTexture = null;
		Host.Frame();
		// With the gauge at 0.25 the button is not full, so the held key no longer presses it.
		Assert.False(button.pressed);
		Texture2D cover = (Texture2D)GUI.drawnTexture;
		// GUI drawing counts y from the top: 720 - 108 - 72 = 540.
		Assert.Equal(new Rect(960, 540, 128, 72), GUI.drawnRect);
		// The cover is red where the ring is opaque and the gauge is unfilled. It stays clear at
		// (7, 7), where the ring pixel was cleared, and at (6, 6).
		Assert.Equal(new[] { Color.clear, Color.red, Color.red, Color.clear }, new[] { cover.GetPixel(6, 6), cover.GetPixel(1, 6), cover.GetPixel(6, 1), cover.GetPixel(7, 7) });
	}

	[Fact]
	public void TouchButtonPressesByMouseInsideItsRectOffAndroid()
	{
		// Off Android, the mouse stands in for touches.
		Reset();
		TouchButton button = Make<TouchButton>("Kick");
		button.buttonImg = Gui("Up", 0.5f, 0.5f, 0.2f, 0.2f);
		button.pressedImg = Gui("Down", 0.5f, 0.5f, 0.2f, 0.2f);
		Host.Frame();
		Host.Mouse(new Vector2(100, 100));
		Host.Frame();
		Assert.False(button.pressed);
		// The widget centre is at the screen centre, so this point is inside its rect.
		Host.Mouse(new Vector2(Screen.width / 2, Screen.height / 2));
		Host.Frame();
		Assert.True(button.pressed && button.pressedImg.gameObject.activeSelf);
		Host.Run(0.05f);
		Host.Mouse(new Vector2(Screen.width / 2, Screen.height / 2), 0, false);
		Host.Frame();
		Assert.True(!button.pressed && button.buttonImg.gameObject.activeSelf && button.pressCount == 1 && button.releaseCount == 1);
	}

	[Fact]
	public void TouchJoystickFollowsTheFingerThatStartsInItsArea()
	{
		Reset(RuntimePlatform.Android);
		TouchJoystick stick = Make<TouchJoystick>("Stick");
		// The area is the left half of the screen in screen fractions.
		stick.touchArea = new Rect(0, 0, 0.5f, 1);
		stick.isAnchorMovable = true;
		stick.defaultAnchorX = 0.16f;
		stick.defaultAnchorY = 0.24f;
		stick.anchorWidth = stick.anchorHeight = 0.1f;
		stick.anchor = Make<GUITexture>("Anchor");
		stick.joyStick = Make<GUITexture>("Knob");
		// x = 900 is past the left half (900/1280 ≈ 0.70), so this finger is ignored.
		Host.Touch(1, new Vector2(900, 300), TouchPhase.Began);
		Host.Frame();
		Assert.False(stick.isTouching);
		// (256, 360) is (0.2, 0.5) in screen fractions, which becomes the movable anchor's centre.
		Host.Touch(2, new Vector2(256, 360), TouchPhase.Began);
		Host.Frame();
		Host.Touch(2, new Vector2(384, 360), TouchPhase.Moved);
		Host.Frame();
		Assert.True(stick.isTouching && stick.anchor.enabled);
		Assert.Equal(new Vector3(0.5f, 0, 0.5f), new Vector3(stick.x, stick.y, stick.strength));
		Assert.Equal(new Vector3(0.2f, 0.5f, -1f), stick.anchor.transform.position);
		// The knob sits 0.025 right of the anchor, half of the 0.05 half-width, which matches x =
		// 0.5.
		Assert.Equal(new Vector3(0.225f, 0.5f, -0.5f), stick.joyStick.transform.position);
		Host.Touch(2, new Vector2(256, 1000), TouchPhase.Moved);
		Host.Frame();
		// A finger far above the anchor is held to full strength pointing straight up.
		Assert.Equal(new Vector3(0, 1, 1), new Vector3(stick.x, stick.y, stick.strength));
		Host.Touch(1, new Vector2(900, 300), TouchPhase.Ended);
		Host.Touch(2, new Vector2(256, 1000), TouchPhase.Ended);
		Host.Frame();
		Host.Frame();
		Assert.True(stick.x == 0 && !stick.isTouching && !stick.anchor.enabled);
		// Once the finger lifts, the anchor returns to its default position.
		Assert.Equal(new Vector3(0.16f, 0.24f, -1f), stick.anchor.transform.position);
	}

	[Fact]
	public void GUITextrureAnimationShowsOneTextureAtATimeInTurn()
	{
		Reset();
		GUITextrureAnimation anim = Make<GUITextrureAnimation>("Blink");
		anim.textures = new[] { Make<GUITexture>("0"), Make<GUITexture>("1"), Make<GUITexture>("2") };
		anim.interval = 0.5f;
		Func<string> shown = () => string.Concat(anim.textures.Select(t => t.enabled ? "1" : "0"));
		Host.Frame();
		Assert.Equal("100", shown());
		// After 0.6 s, one 0.5 s interval has passed.
		Host.Run(0.6f);
		Assert.Equal("010", shown());
		Host.Run(0.55f);
		Assert.Equal("001", shown());
		Host.Run(0.55f);
		// After three intervals the animation wraps around to the first texture.
		Assert.Equal("100", shown());
	}

	[Fact]
	public void HUIDigitFlipsToTheNewDigit()
	{
		Reset();
		GameObject go = FirstScene.Node("Digit", null);
		go.transform.rotation = Quaternion.Euler(0, 30, 0);
		HUIDigit digit = go.AddComponent<HUIDigit>();
		digit.number = Enumerable.Range(0, 10).Select(i => FirstScene.Node("N" + i, go)).ToArray();
		digit.speed = 12.5f;
		go.SetActive(true);
		Host.Frame();
		Assert.Equal(1, digit.number.Count(n => n.activeSelf));
		// Hidden digits face backward: flipped 180 degrees about x on top of the parent's
		// 30-degree yaw.
		Assert.Equal(Quaternion.Euler(180, 30, 0), digit.number[3].transform.rotation);
		digit.Show(3);
		// During the flip, the old and new digits are shown together.
		Assert.True(digit.number[3].activeSelf && digit.number[0].activeSelf);
		Host.Run(0.2f);
		Assert.True(digit.number[3].activeSelf && !digit.number[0].activeSelf);
		Assert.Equal(go.transform.rotation, digit.number[3].transform.rotation);
		digit.Show(12);
		// In this test a value above 9 makes the shown digit 0.
		Assert.Equal(0, digit.getDigit());
		Assert.True(digit.number[0].activeSelf);
		Host.Run(0.05f);
		digit.Show(7);
		Host.Run(0.2f);
		// A new Show partway through a flip still ends with only the last digit visible.
		Assert.Equal(new[] { digit.number[7] }, digit.number.Where(n => n.activeSelf));
	}

	[Fact]
	public void HUITextButtonPlacesItsLabelAndRecoloursIt()
	{
		StartTests.Start();
		HUITextButton button = FirstScene.Button<HUITextButton>("Play", GUIRoot.instance.gameObject, 128, -72);
		button.text = "Play";
		button.uiText = Make<GUIText>("Play Label");
		button.pressedColor = Color.red;
		button.releasedColor = Color.blue;
		Host.Frame();
		Assert.Equal("Play", button.uiText.text);
		Assert.Equal(23, button.uiText.fontSize);
		// The label lands at (0.6, 0.4), the screen fraction of the point clicked below: 768/1280
		// and 288/720.
		Assert.Equal(new Vector3(0.6f, 0.4f, 0), button.uiText.transform.position);
		Host.Mouse(new Vector2(768, 288));
		Host.Run(0.05f);
		Assert.Equal(Color.red, button.uiText.color);
		Host.Mouse(new Vector2(768, 288), 0, false);
		Host.Run(0.05f);
		Assert.Equal(Color.blue, button.uiText.color);
		Assert.True(button.IsClicked());
	}

	[Fact]
	public void HUISimpleCoolDownButtonReportsOnePressThenCoolsDown()
	{
		StartTests.Start();
		HUISimpleCoolDownButton button = FirstScene.Button<HUISimpleCoolDownButton>("Skill", GUIRoot.instance.gameObject, 0, -200);
		button.coolUpAnimation = Enumerable.Range(0, 4).Select(i => FirstScene.Node("Cool " + i, button.gameObject)).ToArray();
		Func<int> frame = () => Array.FindIndex(button.coolUpAnimation, g => g.activeSelf);
		Host.Frame();
		Host.Mouse(new Vector2(640, 160));
		Host.Run(0.1f);
		Assert.True(button.IsPressed());
		// The press is reported once. The next query is false, and the button is no longer active.
		Assert.False(button.IsPressed() || button.IsActive());
		Host.Mouse(new Vector2(640, 160), 0, false);
		Host.Run(0.55f);
		// 0.55 s into the cooldown, the third of four frames is showing.
		Assert.Equal(2, frame());
		Assert.Equal(1, button.coolUpAnimation.Count(g => g.activeSelf));
		Host.Mouse(new Vector2(640, 160));
		Host.Run(0.1f);
		Host.Mouse(new Vector2(640, 160), 0, false);
		// A press during cooldown is not reported.
		Assert.False(button.IsPressed());
		Host.Run(0.5f);
		// Once the cooldown ends the button is active again, and the animation is back on its
		// first frame.
		Assert.True(button.IsActive() && frame() == 0);
	}

	[Fact]
	public void LaserDroneFiresAtGroundAndCoolsDown()
	{
		Reset();
		GameObject ground = Make<SphereCollider>("Ground").gameObject;
		ground.tag = "Ground";
		LaserDrone drone = FirstScene.Node("Drone", null).AddComponent<LaserDrone>();
		drone.transform.position = new Vector3(0, 0, -10);
		drone.target = ground.transform;
		drone.laserSparkEffect = Host.Asset(() => new GameObject("Spark"));
		drone.gameObject.SetActive(true);
		LineRenderer line = drone.GetComponent<LineRenderer>();
		Host.Frame();
		Assert.True(line.enabled);
		// A SphereCollider has a default radius of 0.5, so the beam from z = -10 stops at the
		// sphere's surface, z = -0.5.
		Assert.Equal(new[] { new Vector3(0, 0, -10), new Vector3(0, 0, -0.5f) }, line.positions);
		Assert.Single(Clones("Spark(Clone)"));
		Host.Run(0.6f);
		// After 0.6 s the beam is off and its width has shrunk to about zero.
		Assert.False(line.enabled);
		Assert.InRange(line.startWidth, 0f, 0.01f);
		Host.Run(1.1f);
		Assert.True(line.enabled);
		// A second shot spawns a second spark.
		Assert.Equal(2, Clones("Spark(Clone)").Length);
		ground.tag = "Untagged";
		Host.Run(2f);
		Assert.False(line.enabled);
		// Once the target is no longer tagged Ground, no new shot or spark follows.
		Assert.Equal(2, Clones("Spark(Clone)").Length);
	}

	[Fact]
	public void AnimationShadowLeavesPosedCopiesThatExpire()
	{
		Reset();
		GameObject ghost = Host.Asset(() => Make<AnimationPose>("Ghost").gameObject);
		AnimationClip kick = new AnimationClip { name = "kick", length = 2f };
		ghost.animation.AddClip(kick, "kick");
		ghost.animation.clip = kick;
		Animation body = ((GameObject)Object.Instantiate(ghost)).animation;
		body.name = "Body";
		body.Play("kick");
		AnimationShadow shadow = body.gameObject.AddComponent<AnimationShadow>();
		shadow.targetSource = ghost;
		// Over 0.1 s with a 0.05 s period, copies are made at 0, 0.05 and 0.1 s, which gives the
		// three poses below.
		shadow.period = 0.05f;
		shadow.duration = 0.1f;
		shadow.showLifeTime = 1f;
		Host.Run(0.5f);
		shadow.StartShadow();
		Host.Run(0.2f);
		AnimationPose[] poses = Clones("Ghost(Clone)").Select(g => g.GetComponent<AnimationPose>()).ToArray();
		Assert.Equal(3, poses.Length);
		// The first copy freezes the body's clip time of 0.5 s, the moment the shadow started.
		Assert.Equal(0.5f, poses[0].time, 3);
		Assert.InRange(poses[2].time - poses[0].time, 0.09f, 0.12f);
		Assert.True(poses.All(p => p.animation.sampled == 1 && !p.animation.isPlaying));
		Assert.True(body.IsPlaying("kick"));
		Host.Run(1f);
		// All copies are gone once their 1 s show lifetime has passed.
		Assert.Empty(Clones("Ghost(Clone)"));
	}

	[Fact]
	public void DeactiveAfterDestroyAfterAndDestroyOnPlayLevel()
	{
		Reset();
		GameObject hint = FirstScene.Node("Hint", null);
		hint.AddComponent<DeactiveAfter>().time = 0.5f;
		hint.SetActive(true);
		GameObject spark = Make<DestroyAfter>("Spark").gameObject;
		spark.GetComponent<DestroyAfter>().timeToLive = 0.3f;
		GameObject lobbyOnly = Make<DestroyOnPlayLevel>("Lobby Only").gameObject;
		Object.DontDestroyOnLoad(lobbyOnly);
		Host.Run(0.25f);
		Assert.True(spark != null && hint.activeSelf);
		Host.Run(0.1f);
		// 0.35 s has passed, beyond the spark's 0.3 s life, but short of the hint's 0.5 s.
		Assert.True(spark == null && hint.activeSelf);
		Host.Run(0.2f);
		Assert.False(hint.activeSelf);
		hint.SetActive(true);
		// Reactivating the hint restarts its 0.5 s timer: still shown at 0.4 s, hidden by 0.55 s.
		Host.Run(0.4f);
		Assert.True(hint.activeSelf);
		Host.Run(0.15f);
		Assert.False(hint.activeSelf);
		Application.LoadLevel(1);
		Host.Frame();
		Assert.True(lobbyOnly != null);
		Application.LoadLevel(2);
		Host.Frame();
		Host.Frame();
		// The object survives level 1 and is destroyed after level 2 loads.
		Assert.True(lobbyOnly == null);
	}

	[Fact]
	public void FPSCounterShowsFramesPerSecond()
	{
		Reset();
		FPSCounter counter = Make<GUIText>("FPS").gameObject.AddComponent<FPSCounter>();
		Host.Frame(1f / 30);
		Assert.Equal("FPS 0", counter.guiText.text);
		Assert.False(counter.enabled);
		Host.Run(1.1f, null, 1f / 30);
		// One second of frames at 1/30 s each gives a count of 30.
		Assert.Equal("FPS 30", counter.guiText.text);
	}

	[Fact]
	public void DebugManagerCollectsLinesAcrossLevelsUntilEnabled()
	{
		StartTests.Start();
		DebugManager debug = DebugManager.instance;
		Assert.True(GameManager.instance.debugManager == debug);
		debug.Log("a");
		debug.Log("b");
		Application.LoadLevel(1);
		Host.Frame();
		Assert.True(DebugManager.instance == debug);
		// Lines logged before the level load are still held by the same instance.
		Assert.Equal("a\nb\n", debug.guiText.text);
		debug.enabled = true;
		Host.Frame();
		// Enabling the manager empties the text.
		Assert.Equal("", debug.guiText.text);
	}

	[Fact]
	public void BasicCameraControlTurnsOnTwoFingerSwipeAndZoomsOnPinch()
	{
		Reset();
		GameObject managers = FirstScene.Node("Managers", null);
		managers.AddComponent<GameManager>();
		managers.AddComponent<GestureInput>();
		managers.SetActive(true);
		Host.Frame();
		// Camera control is tested with the game running.
		GameManager.instance.ResumeGame();
		Camera camera = Make<Camera>("View");
		BasicCameraControl control = camera.gameObject.AddComponent<BasicCameraControl>();
		control.myCamera = camera;
		control.rotateFactor = control.zoomFactor = 100f;
		Host.Frame();
		Host.Touch(0, new Vector2(600, 360), TouchPhase.Began);
		Host.Touch(1, new Vector2(680, 360), TouchPhase.Began);
		Host.Run(0.1f);
		Host.Touch(0, new Vector2(700, 360), TouchPhase.Moved);
		// Both fingers move right, a two-finger swipe. Their gap also widens from 80 to 300
		// pixels, a pinch out, which lowers the field of view from Unity's default of 60.
		Host.Touch(1, new Vector2(1000, 360), TouchPhase.Moved);
		Host.Run(1.5f);
		Assert.InRange(camera.transform.eulerAngles.y, 7.6f, 7.9f);
		Assert.InRange(camera.fieldOfView, 42.6f, 43f);
		Host.Touch(0, new Vector2(700, 360), TouchPhase.Ended);
		Host.Touch(1, new Vector2(1000, 360), TouchPhase.Ended);
		Host.Run(0.5f);
		// The zoom holds after the fingers lift.
		Assert.InRange(camera.fieldOfView, 42.6f, 43f);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void CameraSynchFollowsItsTarget()
	{
		Reset();
		Camera target = Make<Camera>("Main"), copy = Make<Camera>("Copy");
		copy.gameObject.AddComponent<CameraSynch>().targetCamera = target;
		target.fieldOfView = 40f;
		target.rect = new Rect(0.5f, 0, 0.5f, 1);
		target.transform.position = new Vector3(1, 2, 3);
		target.transform.rotation = Quaternion.Euler(0, 30, 0);
		target.enabled = false;
		Host.Frame();
		// The second frame lets the copy pick up all of the target's settings, including the
		// disabled state.
		Host.Frame();
		Assert.True(copy.fieldOfView == 40f && copy.rect == target.rect && !copy.enabled);
		Assert.True(copy.transform.position == target.transform.position && copy.transform.rotation == target.transform.rotation);
	}

	[Fact]
	public void CameraFlipFor1P2PMirrorsTheCameraInTheEditor()
	{
		Editor();
		CameraFlipFor1P2P flip = Make<CameraFlipFor1P2P>("P2 Camera");
		flip.transform.localPosition = new Vector3(3, 1, -5);
		flip.transform.localRotation = Quaternion.Euler(10, 20, 0);
		Host.Frame();
		flip.flipNow = true;
		Host.Frame();
		Assert.Equal(new Vector3(-3, 1, -5), flip.transform.localPosition);
		// Mirroring negates the x position and the yaw, and the flag is cleared after use.
		Assert.Equal(Quaternion.Euler(10, -20, 0), flip.transform.localRotation);
		Assert.False(flip.flipNow);
	}

	[Fact]
	public void GUITransformMovesUnderItsParentAtTheOrigin()
	{
		Reset();
		Transform parent = new GameObject("GUI Camera").transform;
		parent.position = new Vector3(5, 5, 0);
		parent.localScale = new Vector3(2, 2, 2);
		GUITransform label = Make<GUITransform>("Label");
		label.myParent = parent;
		label.transform.localScale = new Vector3(3, 3, 3);
		Host.Frame();
		// Once re-parented, the component disables itself. The label ends at the origin with unit
		// scale, whatever the parent's or its own earlier scale was.
		Assert.True(label.transform.parent == parent && !label.enabled);
		Assert.Equal(Vector3.zero, label.transform.position);
		Assert.Equal(Vector3.one, label.transform.localScale);
	}
}
