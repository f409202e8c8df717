/*
 * Xunit checks on a full match from MatchFixture.Match. The cameras and split screen must follow
 * combo states, counters, locks and hits, and the next-combo guide and combo notes must show the
 * right input at the right time. Music and sound effects must play, fade, and take volume and
 * mute. Each test adds scene nodes with FirstScene.Node and AddComponent, often inside the tune
 * callback the fixture runs for each fighter. It then advances time with Host.Run, Host.RunUntil
 * and Host.Frame, and asserts on poses, rects, flags and played clips. Most waits go through
 * Host.RunUntil with a limit in seconds inside Assert.True, so a condition that never comes true
 * fails the test.
 */
using UnityEngine;
using Xunit;

/// Camera work, the next-combo guide and the music, on the match of MatchFixture.
public class CameraGuideMusicTests
{
	/// <summary>
	/// Local camera poses the left fighter should reach. idleView and upView are the views
	/// ViewMatch builds, while counterView is only ever asserted, as the pose the counter camera
	/// work is expected to hold.
	/// </summary>
	static readonly Vector3 idleView = new Vector3(0, 2, -5), upView = new Vector3(1, 2, -4), counterView = new Vector3(3, 2, 0);

	/// <summary>
	/// Idle is the ComboState on the combo system object itself, and every other state is looked up
	/// as a direct child by name. A missing name therefore fails with a null reference instead of
	/// giving null.
	/// </summary>
	static ComboState State(PlayerInfo p, string name)
	{
		return name == "Idle" ? p.comboSystem.GetComponent<ComboState>() : p.comboSystem.transform.FindChild(name).GetComponent<ComboState>();
	}

	/// <summary>
	/// Builds a camera node under parent with a fixed 10 degree pitch, so every AssertPose against
	/// a view made here passes pitch 10; yaw and field of view come from the caller.
	/// </summary>
	static Camera View(GameObject parent, string name, Vector3 position, float yaw, float fov)
	{
		Camera view = FirstScene.Node(name, parent).AddComponent<Camera>();
		view.transform.localPosition = position;
		view.transform.localRotation = Quaternion.Euler(10, yaw, 0);
		view.fieldOfView = fov;
		return view;
	}

	/// <summary>
	/// Compares local pose only: position to within 0.01, rotation through the quaternion dot
	/// product, and field of view to two decimal places.
	/// </summary>
	static void AssertPose(Camera camera, Vector3 position, float pitch, float yaw, float fov)
	{
		Assert.True(Vector3.Distance(camera.transform.localPosition, position) < 0.01f, camera.name + " at " + camera.transform.localPosition.x + "," + camera.transform.localPosition.y + "," + camera.transform.localPosition.z);
		// The absolute value accepts q and -q, which are the same rotation. A dot of 0.9999 allows
		// about 2·acos(0.9999) ≈ 1.6 degrees of difference.
		Assert.True(Mathf.Abs(Quaternion.Dot(camera.transform.localRotation, Quaternion.Euler(pitch, yaw, 0))) > 0.9999f, camera + " turned " + camera.transform.localRotation.eulerAngles);
		Assert.Equal(fov, camera.fieldOfView, 2);
	}

	/// Every fighter's Idle state has a free view, its Up state a locked view (speed 4) that shows the user's side only.
	static InPlayManager ViewMatch()
	{
		return MatchFixture.Match(tune: p =>
		{
			State(p, "Idle").stateCameraView = View(p.gameObject, "Idle View", idleView, 0, 50);
			ComboState up = State(p, "Up");
			up.stateCameraView = View(p.gameObject, "Up View", upView, 30, 40);
			up.cameraWorkLock = true;
			up.cameraWorkSpeed = 4;
			up.splitState = ComboState.ViewState.SHOW_USER_SIDE_ONLY;
		});
	}

	[Fact]
	public void CpuStateLocksBothViewsAndTheSplitUntilItEndsAndAHitShakes()
	{
		InPlayManager inPlay = ViewMatch();
		PlayerInfo left = inPlay.leftPlayer, right = inPlay.rightPlayer;
		Camera l = left.myCamera, r = right.myCamera;
		ComboState up = State(right, "Up");
		// Waits up to 5 seconds for the right fighter, the CPU in this test, to enter Up, whose
		// locked view should then drive both cameras.
		Assert.True(Host.RunUntil(() => right.comboSystem.currentState == up, 5f));
		// 0.3 seconds lets the move at camera work speed 4 arrive before the poses are checked.
		Host.Run(0.3f);
		AssertPose(l, upView, 10, 30, 40);
		// The right camera gets the mirror image of the view, with x and yaw changing sign: upView
		// (1, 2, -4) at yaw 30 becomes (-1, 2, -4) at yaw -30.
		AssertPose(r, new Vector3(-1, 2, -4), 10, -30, 40);
		Assert.True(left.cameraControl.isLocked && right.cameraControl.isLocked && CameraManager.instance.isLocked);
		// SHOW_USER_SIDE_ONLY gives the left camera the whole screen and switches the right one
		// off.
		Assert.Equal(new Rect(0, 0, 1, 1), l.rect);
		Assert.False(r.enabled);

		Assert.True(Host.RunUntil(() => right.comboSystem.currentState != up, 1f));
		// Once Up ends, 0.8 seconds is allowed for every lock to release, both cameras to return
		// to the idle view and the screen to split back into halves.
		Host.Run(0.8f);
		Assert.False(left.cameraControl.isLocked || CameraManager.instance.isLocked);
		AssertPose(l, idleView, 10, 0, 50);
		AssertPose(r, idleView, 10, 0, 50);
		Assert.Equal(new Rect(0, 0, 0.5f, 1), l.rect);
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), r.rect);
		Assert.True(r.enabled);

		// A drop of the left ship's shield below 100 marks a hit. The next 18 frames record the
		// largest vertical offset of the left camera from idle, which must lie between 0.05 and
		// 0.1.
		Assert.True(Host.RunUntil(() => left.mySpaceShip.shield < 100, 3f));
		float shake = 0;
		for (int i = 0; i < 18; i++, Host.Frame()) shake = Mathf.Max(shake, Mathf.Abs(l.transform.localPosition.y - idleView.y));
		Assert.InRange(shake, 0.05f, 0.1f);
		// The shake must then die away to under 1e-4 within 0.6 seconds.
		Assert.True(Host.RunUntil(() => Mathf.Abs(l.transform.localPosition.y - idleView.y) < 1e-4f, 0.6f));
		// No exception may have been recorded by Host during any of the frames run.
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void CounterCameraWorkHoldsUntilItsWaitAndTheUsersShotShakesSideways()
	{
		InPlayManager inPlay = MatchFixture.Match();
		PlayerInfo left = inPlay.leftPlayer, right = inPlay.rightPlayer;
		// The debug flag and a 1 second wait make a counter come within 6 seconds and end its hold
		// at a time the test can bound.
		left.counterSystem.debugAlwaysCounter = true;
		left.counterSystem.waitTime = 1;
		Assert.True(Host.RunUntil(() => left.counterCount == 1, 6f));
		float caught = Time.time;
		// 0.8 seconds in, still inside the 1 second wait, the counter view must hold on both
		// cameras, and only the left camera may show.
		Host.Run(0.8f);
		AssertPose(left.myCamera, counterView, 0, 0, 60);
		// Mirrored as in the first test: (3, 2, 0) becomes (-3, 2, 0), and yaw 0 stays 0.
		AssertPose(right.myCamera, new Vector3(-3, 2, 0), 0, 0, 60);
		Assert.True(left.cameraControl.isLocked && right.cameraControl.isLocked && CameraManager.instance.isLocked);
		Assert.Equal(new Rect(0, 0, 1, 1), left.myCamera.rect);
		Assert.False(right.myCamera.enabled);
		Assert.True(Host.RunUntil(() => !left.cameraControl.isLocked, 1f));
		Assert.False(right.cameraControl.isLocked || CameraManager.instance.isLocked);
		// The lock must end no sooner than the 1 second wait after the counter landed and no later
		// than half a second after that.
		Assert.InRange(Time.time - caught, 1f, 1.5f);

		left.counterSystem.debugAlwaysCounter = false;
		left.autoComboMode = true;
		// With counters off and auto combo on, the left fighter's shot should shake its camera
		// sideways. x leaves counterView while y stays put to four decimals, and within 0.35
		// seconds the camera is exactly back.
		Assert.True(Host.RunUntil(() => left.myCamera.transform.localPosition.x != counterView.x, 4f));
		Assert.Equal(counterView.y, left.myCamera.transform.localPosition.y, 4);
		Assert.True(Host.RunUntil(() => left.myCamera.transform.localPosition == counterView, 0.35f));
	}

	[Fact]
	public void LockedViewsAndSplitsDeferRequestsAndOnlyTheOwnerUnlocks()
	{
		InPlayManager inPlay = MatchFixture.Match();
		PlayerInfo left = inPlay.leftPlayer, right = inPlay.rightPlayer;
		CameraControl control = left.cameraControl;
		CameraManager split = CameraManager.instance;
		Assert.True(Host.RunUntil(() => inPlay.isGamePlaying, 3f));
		GameObject views = FirstScene.Node("Views", inPlay.gameObject);
		Camera near = View(views, "Near", new Vector3(0, 1, -2), 0, 30), far = View(views, "Far", new Vector3(0, 6, -12), 0, 70), side = View(views, "Side", new Vector3(5, 2, 0), -90, 45);

		// Speed 0 applies the view at once, so the pose is checked without running a frame.
		control.SetView(near, 0);
		AssertPose(left.myCamera, near.transform.localPosition, 10, 0, 30);
		right.cameraControl.SetView(side, 0);
		// Side at (5, 2, 0), yaw -90, is mirrored for the right camera to (-5, 2, 0), yaw 90.
		AssertPose(right.myCamera, new Vector3(-5, 2, 0), 10, 90, 45);
		// The arguments are view, speed, lock and owner. Right locks the far view, so left's
		// unlocked request for side has to wait, and left's Unlock leaves right's lock in place.
		control.SetView(far, 4, true, right);
		control.SetView(side, 4, false, left);
		control.Unlock(left);
		Host.Run(0.3f);
		AssertPose(left.myCamera, far.transform.localPosition, 10, 0, 70);
		// Only the owner's Unlock frees the control, after which left's waiting side view is
		// applied.
		control.Unlock(right);
		Host.Run(0.3f);
		AssertPose(left.myCamera, side.transform.localPosition, 10, -90, 45);

		control.SetView(near, 4, true, right);
		control.SetView(far, 4, true, left);
		control.SetView(side, 4, false, right);
		// Here right's Unlock hands the control to left's waiting far lock instead of freeing it.
		// Right's unlocked side request never shows, and after left unlocks the camera is on near.
		control.Unlock(right);
		Assert.True(control.isLocked);
		Host.Run(0.3f);
		AssertPose(left.myCamera, far.transform.localPosition, 10, 0, 70);
		control.Unlock(left);
		Host.Run(0.3f);
		AssertPose(left.myCamera, near.transform.localPosition, 10, 0, 30);
		// When the waiting locker unlocks first, its request never takes effect: after both
		// unlock, the control is free and still on near.
		control.SetView(near, 4, true, right);
		control.SetView(side, 4, true, left);
		control.Unlock(left);
		control.Unlock(right);
		Host.Run(0.3f);
		Assert.False(control.isLocked);
		AssertPose(left.myCamera, near.transform.localPosition, 10, 0, 30);

		// The split screen keeps the same lock rules through SetSplit and Unlock. SHOW_RIGHT gives
		// right the whole screen until its owner unlocks, and the deferred SHOW_BOTH then restores
		// the halves.
		split.SetSplit(SplitViewControl.SplitState.SHOW_RIGHT, 4, true, right);
		split.SetSplit(SplitViewControl.SplitState.SHOW_BOTH, 4, false, left);
		split.Unlock(left);
		Host.Run(0.3f);
		Assert.Equal(new Rect(0, 0, 1, 1), right.myCamera.rect);
		Assert.False(left.myCamera.enabled);
		split.Unlock(right);
		Host.Run(0.3f);
		Assert.Equal(new Rect(0, 0, 0.5f, 1), left.myCamera.rect);
		Assert.True(left.myCamera.enabled && right.myCamera.enabled);
		split.SetSplit(SplitViewControl.SplitState.SHOW_RIGHT, 4, true, right);
		split.SetSplit(SplitViewControl.SplitState.SHOW_LEFT, 4, true, left);
		split.SetSplit(SplitViewControl.SplitState.SHOW_BOTH, 4, true, right);
		// After right unlocks twice, left's waiting lock owns the split, and only left's own
		// Unlock frees it.
		split.Unlock(right);
		split.Unlock(right);
		Assert.Same(left, split.lockOwner);
		split.Unlock(left);
		Assert.False(split.isLocked);

		// Turning on splitControl and setting its state directly also reaches the cameras, within
		// 1.1 seconds.
		split.splitControl.enabled = true;
		split.splitControl.state = SplitViewControl.SplitState.SHOW_RIGHT;
		Host.Run(1.1f);
		Assert.Equal(new Rect(0, 0, 1, 1), right.myCamera.rect);
		Assert.False(left.myCamera.enabled);

		Rect half = new Rect(0.5f, 0, 0.5f, 1);
		// The expected results show that the lerped rect is cut to the screen and that t below 0
		// acts as 0. At t 1 the target 0.8..1.3 is cut to 0.8..1.0, width 0.2. At t 3 toward
		// (-0.5, 0, 1.5, 1) the result is the full screen, and t -1 leaves half unchanged.
		Assert.Equal(0.2f, CameraWork.RectLerp(half, new Rect(0.8f, 0, 0.5f, 1), 1).width, 5);
		Assert.Equal(new Rect(0, 0, 1, 1), CameraWork.RectLerp(half, new Rect(-0.5f, 0, 1.5f, 1), 3));
		Assert.Equal(half, CameraWork.RectLerp(half, new Rect(0, 0, 1, 1), -1));
	}

	/// <summary>
	/// Builds a guide for fighter p: an animated body holding a ball at (2, 3, 5), a back board
	/// switch and four notes, one per input plus one for timing.
	/// </summary>
	static NextComboIndicator Indicator(PlayerInfo p, string name)
	{
		NextComboIndicator guide = FirstScene.Node(name + " Indicator", p.gameObject).AddComponent<NextComboIndicator>();
		guide.player = p;
		GameObject body = FirstScene.Node(name + "_Combo Indicator Body", p.gameObject);
		guide.myAnimation = body.AddComponent<Animation>();
		guide.target = FirstScene.Node("Ball", body).transform;
		guide.target.localPosition = new Vector3(2, 3, 5);
		guide.backBoard = FirstScene.Node("Back Board", guide.gameObject).AddComponent<TransformSwitch>();
		guide.timing = Note(guide, "Timing");
		guide.up = Note(guide, "Up");
		guide.touch = Note(guide, "Touch");
		guide.down = Note(guide, "Down");
		return guide;
	}

	/// <summary>
	/// The guide test expects the timing note's target at y near -50 and scale near 1.5 halfway to
	/// impact, and at y 0 with scale (2, 2, 1) at impact. Start and End here are the two ends of
	/// that travel.
	/// </summary>
	static ComboGuideNote Note(NextComboIndicator guide, string name)
	{
		ComboGuideNote note = FirstScene.Node(name, guide.gameObject).AddComponent<ComboGuideNote>();
		note.target = FirstScene.Node("Target", note.gameObject).transform;
		note.start = FirstScene.Node("Start", note.gameObject, 0, -100).transform;
		note.end = FirstScene.Node("End", note.gameObject, 0, 0, 2, 2).transform;
		return note;
	}

	/// Every fighter holds the two indicators as its set-up leaves them (the ball of each indicator body sits on the
	/// fighter camera's axis, 5 ahead); Idle waits for TOUCH or DOWN and has its impact at frame 30.
	static InPlayManager GuideMatch(bool oneWay)
	{
		return MatchFixture.Match(tune: p =>
		{
			p.isOneWayMode = oneWay;
			p.comboIndicator = p.comboIndicator1Way = Indicator(p, "1Way");
			p.comboIndicator3Way = Indicator(p, "3Way");
			ComboState idle = State(p, "Idle");
			idle.impactFrame = 30;
			// Idle keeps its first branch and gains a DOWN branch to Down, so the guide has two
			// inputs to offer.
			idle.nodes = new[] { idle.nodes[0], new ComboState.ChildrenNode { input = InputManager.InputState.DOWN, childNode = State(p, "Down") } };
		});
	}

	/// <summary>
	/// The order is up, touch, down, timing, back board, and the assertions compare whole arrays in
	/// this order.
	/// </summary>
	static bool[] Lit(NextComboIndicator guide)
	{
		return new[] { guide.up.gameObject.activeSelf, guide.touch.gameObject.activeSelf, guide.down.gameObject.activeSelf, guide.timing.gameObject.activeSelf, guide.backBoard.isOn };
	}

	[Fact]
	public void GuideShowsTheInputToMakeAndItsTimingWhereTheCameraSeesTheImpact()
	{
		InPlayManager inPlay = GuideMatch(true);
		PlayerInfo left = inPlay.leftPlayer;
		NextComboIndicator guide = left.comboIndicator;
		ComboState idle = State(left, "Idle");
		Assert.True(Host.RunUntil(() => guide.timing.gameObject.activeSelf, 3f));
		// The game picks the one-way branch, so the expected lights are built from it: only its
		// input, plus timing and the back board.
		InputManager.InputState input = idle.nodes[idle.oneWayComboSelectedNode].input;
		Assert.Equal(new[] { false, input == InputManager.InputState.TOUCH, input == InputManager.InputState.DOWN, true, true }, Lit(guide));
		Assert.Equal(new Vector3(-320, 0, -750), guide.transform.position);
		// The implicit bool is false for a null or destroyed object, so the right fighter must be
		// left without a one-way indicator.
		Assert.False(inPlay.rightPlayer.comboIndicator1Way);

		// Impact is at frame 30, reached at currentTime 0.5. At 0.25 the timing target is
		// therefore expected halfway, with y near -50 and scale near 1.5.
		Assert.True(Host.RunUntil(() => idle.currentTime >= 0.25f, 1f));
		Assert.InRange(guide.timing.target.localPosition.y, -55f, -45f);
		Assert.InRange(guide.timing.target.localScale.x, 1.45f, 1.55f);
		// One frame after currentTime reaches 0.5, the timing target sits at End, and the chosen
		// input's note target has the same position.
		Assert.True(Host.RunUntil(() => idle.currentTime >= 0.5f, 1f));
		Host.Frame();
		Assert.Equal(Vector3.zero, guide.timing.target.localPosition);
		Assert.Equal(new Vector3(2, 2, 1), guide.timing.target.localScale);
		Assert.Equal(guide.timing.target.localPosition, (input == InputManager.InputState.TOUCH ? guide.touch : guide.down).target.localPosition);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void ThreeWayGuideLightsEveryInputAndHidesOnceTheInputIsMade()
	{
		InPlayManager inPlay = GuideMatch(false);
		PlayerInfo left = inPlay.leftPlayer;
		NextComboIndicator guide = left.comboIndicator;
		// With one-way mode off, the fighter's guide is the three-way indicator, and the one-way
		// one is hidden.
		Assert.Same(left.comboIndicator3Way, guide);
		Assert.False(left.comboIndicator1Way.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => guide.timing.gameObject.activeSelf, 3f));
		// Idle accepts TOUCH and DOWN, so both light while up stays dark, and timing and the back
		// board are on.
		Assert.Equal(new[] { false, true, true, true, true }, Lit(guide));

		left.autoComboMode = true;
		Assert.True(Host.RunUntil(() => left.comboSystem.currentState != State(left, "Idle"), 1f));
		ComboState next = left.comboSystem.currentState;
		// Once the next state reports a successful input, every light goes out within one frame.
		Assert.True(Host.RunUntil(() => next.inputSuccess, 1f));
		Host.Frame();
		Assert.Equal(new[] { false, false, false, false, false }, Lit(guide));
	}

	/// <summary>
	/// Builds a combo note for state under hud, whose comboOn switch rises to y 10 when on.
	/// </summary>
	static ComboNote ComboNoteFor(GameObject hud, ComboState state)
	{
		ComboNote note = FirstScene.Node(state.name + " Note", hud).AddComponent<ComboNote>();
		note.comboOn = FirstScene.Node("On", note.gameObject).AddComponent<TransformSwitch>();
		note.comboOn.onPosition = new Vector3(0, 10, 0);
		note.SetAssociatedState(state);
		return note;
	}

	[Fact]
	public void NotesLightInTheirWindowsTheIndicatorFillsToImpactAndTheDiskSpinsToItsFace()
	{
		InPlayManager inPlay = MatchFixture.Match();
		ComboState up = State(inPlay.rightPlayer, "Up"), down = State(inPlay.rightPlayer, "Down");
		GameObject hud = FirstScene.Node("Guide", inPlay.gameObject);
		ComboNote first = ComboNoteFor(hud, up), second = ComboNoteFor(hud, down);
		first.next = second;
		Animation fill = FirstScene.Node("Impact", hud).AddComponent<Animation>();
		fill.clip = new AnimationClip { name = "Fill", length = 1, wrapMode = WrapMode.ClampForever };
		fill.AddClip(fill.clip, "Fill");
		ImpactIndicator impact = fill.gameObject.AddComponent<ImpactIndicator>();

		Assert.True(Host.RunUntil(() => up.enabled, 5f));
		// Ties the fill animation to Up. The assertions below expect its normalizedTime to track
		// about three times Up's currentTime and to reach 1 after frame 21.
		impact.SynchState(up);
		// At frame 17 the first note is lit and its comboOn is partway up, between 3.5 and 7 of
		// its 10, while the second note is still dark.
		Assert.True(Host.RunUntil(() => up.currentFrame >= 17, 1f));
		Assert.True(first.isOn && !first.comboOn.isOn && !second.isOn);
		Assert.InRange(first.comboOn.transform.localPosition.y, 3.5f, 7f);
		// For example, at currentTime 0.28 the fill should read 0.84, give or take 0.05.
		Assert.InRange(fill["Fill"].normalizedTime, up.currentTime * 3 - 0.05f, up.currentTime * 3 + 0.05f);
		Assert.True(Host.RunUntil(() => up.currentFrame > 21, 1f));
		Assert.True(first.comboOn.isOn);
		Assert.Equal(10, first.comboOn.transform.localPosition.y);
		Assert.True(fill["Fill"].normalizedTime >= 1);
		// When the second note lights, the first note and its comboOn go dark within one frame.
		Assert.True(Host.RunUntil(() => second.isOn, 1f));
		Host.Frame();
		Assert.False(first.isOn || first.comboOn.isOn);

		ComboGuideTextControl disk = FirstScene.Node("Disk", hud).AddComponent<ComboGuideTextControl>();
		disk.spinRoot = FirstScene.Node("Spin", disk.gameObject).transform;
		disk.showTouch = FirstScene.Node("Touch", disk.gameObject, 0, 2).transform;
		disk.showSlideUp = FirstScene.Node("Slide Up", disk.gameObject, 0, 2).transform;
		disk.showSlideDown = FirstScene.Node("Slide Down", disk.gameObject, 0, 2).transform;
		Host.Frame();
		// Show slides the TOUCH face up to its place at 2: 0.04 seconds in it is between 1.5 and
		// 1.6, and 0.24 seconds in it is exactly at 2.
		disk.Show(InputManager.InputState.TOUCH);
		Host.Run(0.04f);
		Assert.InRange(disk.showTouch.localPosition.y, 1.5f, 1.6f);
		Host.Run(0.2f);
		Assert.Equal(2, disk.showTouch.localPosition.y);
		Assert.Equal(Quaternion.identity, disk.spinRoot.rotation);
		disk.RotateTo(InputManager.InputState.UP);
		// between records an angle seen strictly between the two faces. This shows that RotateTo
		// turns the disk to 120 degrees for UP over several frames instead of jumping.
		float between = 0;
		Assert.True(Host.RunUntil(() =>
		{
			float angle = Vector3.Angle(disk.spinRoot.forward, Vector3.forward);
			if (angle > 1 && angle < 119) between = angle;
			return disk.spinRoot.rotation == Quaternion.Euler(0, 120, 0);
		}, 0.2f));
		Assert.True(between > 0);
		// SetRotation jumps at once, putting DOWN's face at 240 degrees, 120 past UP's.
		disk.SetRotation(InputManager.InputState.DOWN);
		Assert.Equal(Quaternion.Euler(0, 240, 0), disk.spinRoot.rotation);
		// Hide drops the shown face by 0.5, to y 1.5, within 0.25 seconds, and Show raises it back
		// to 2.
		disk.Hide();
		Host.Run(0.25f);
		Assert.Equal(1.5f, disk.showSlideUp.localPosition.y, 4);
		disk.Show(InputManager.InputState.UP);
		Host.Run(0.25f);
		Assert.Equal(2, disk.showSlideUp.localPosition.y);
	}

	/// Loads the level and follows the music until it plays the clip at the volume; returns the lowest volume heard.
	static float Music(int level, AudioClip clip, float volume)
	{
		// A negative level leaves the current scene loaded and only follows the music.
		if (level >= 0) GameManager.instance.LoadScene(level);
		AudioSource music = JukeBox.instance.audio;
		// lowest starts at full volume and keeps the quietest volume seen while waiting, so a
		// fade-in from silence returns about 0.
		float lowest = 1;
		Assert.True(Host.RunUntil(() =>
		{
			lowest = Mathf.Min(lowest, music.volume);
			return music.clip == clip && music.isPlaying && music.volume == volume;
		}, 6f), "playing " + music.clip + " at " + music.volume);
		return lowest;
	}

	[Fact]
	public void EachSceneFadesInItsMusicAndFeverPlaysItsOwnUntilItEnds()
	{
		// A low maxFever lets a fighter reach fever within the test's 10 second wait.
		InPlayManager inPlay = MatchFixture.Match(tune: p => p.maxFever = 20);
		GlobalSoundBank bank = GlobalSoundBank.instance;
		AudioSource music = JukeBox.instance.audio;
		// The jukebox and the sound manager share one music source, which loops.
		Assert.Same(music, SoundManager.instance.bgmAudio);
		Assert.True(music.loop);
		// Each Music call expects 0 to one decimal place, meaning the new music faded in from
		// silence.
		Assert.Equal(0, Music(-1, bank.soundInPlayBGM, 1), 1);

		// Fever swaps in its own music for the right fighter, and when fever ends the in-play
		// music fades in again.
		Assert.True(Host.RunUntil(() => music.clip == bank.soundFeverBGM && music.isPlaying, 10f));
		Assert.True(inPlay.rightPlayer.isFever);
		Assert.Equal(0, Music(-1, bank.soundInPlayBGM, 1), 1);
		Assert.False(inPlay.rightPlayer.isFever);

		Assert.Equal(0, Music(GlobalDictionary.SinglePlayResultLevel, bank.soundResultBGM, 1), 1);
		// SetBGMVolume reports the change with true. The 0.5 then carries over to the lobby music
		// and to music started later with PlayMusic.
		Assert.True(SoundManager.instance.SetBGMVolume(0.5f));
		Assert.Equal(0.5f, music.volume);
		Assert.Equal(0, Music(GlobalDictionary.LobbyLoadLevel, bank.soundLobbyBGM, 0.5f), 1);
		JukeBox.instance.StopMusic(1);
		Host.Run(0.1f);
		JukeBox.instance.PlayMusic(bank.soundResultBGM, 1);
		Assert.Equal(0, Music(-1, bank.soundResultBGM, 0.5f), 1);

		JukeBox.instance.StopMusic(1);
		// The stop fades out in 0.2 to 0.5 seconds and leaves no clip and nothing marked as
		// playing.
		float fading = Time.time;
		Assert.True(Host.RunUntil(() => !music.isPlaying, 1f));
		Assert.InRange(Time.time - fading, 0.2f, 0.5f);
		Assert.Null(music.clip);
		Assert.Null(JukeBox.instance.currentPlaying);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void VolumesAndMuteReachTheSourcesAndEffectsSoundAtTheirFrame()
	{
		// Every fighter's Up state plays swish at frame 10 through a ComboSoundPlay.
		AudioClip swish = AudioClip.Create("Swish", 0.5f);
		InPlayManager inPlay = MatchFixture.Match(tune: p =>
		{
			ComboSoundPlay play = State(p, "Up").gameObject.AddComponent<ComboSoundPlay>();
			play.sound = swish;
			play.playFrame = 10;
		});
		SoundManager sound = SoundManager.instance;
		AudioSource user = inPlay.leftPlayer.sfxPlayer.audio, enemy = inPlay.rightPlayer.sfxPlayer.audio;
		// The sound manager indexes effect sources by SFXType and by BackgroundGameSound, and each
		// fighter's sfxPlayer supplies one of them.
		Assert.Same(user, sound.sfxAudio[SFXType.USER_SFX]);
		Assert.Same(enemy, sound.sfxAudio[SFXType.ENEMY_SFX]);
		Assert.Same(inPlay.sfx, sound.sfxAudio[BackgroundGameSound.InPlay]);
		Assert.False(user.mute || enemy.mute || sound.bgmAudio.mute);
		// SetSFXVolume returns true when it changes the volume and false for a repeat of the same
		// value, and the value reaches every effect source.
		Assert.True(sound.SetSFXVolume(0.3f));
		Assert.False(sound.SetSFXVolume(0.3f));
		foreach (AudioSource source in sound.sfxAudio) Assert.Equal(0.3f, source.volume);

		ComboState up = State(inPlay.rightPlayer, "Up");
		// Over two passes through the right fighter's Up, swish must play exactly once per pass,
		// at frame 10, on the enemy source, and not again before the state ends.
		for (int run = 1; run <= 2; run++)
		{
			Assert.True(Host.RunUntil(() => up.enabled && up.currentFrame < 10, 5f));
			Assert.Equal(run - 1, enemy.played.FindAll(c => c == swish).Count);
			Assert.True(Host.RunUntil(() => up.currentFrame >= 10, 1f));
			Assert.Equal(run, enemy.played.FindAll(c => c == swish).Count);
			Assert.True(Host.RunUntil(() => !up.enabled, 1f));
			Assert.Equal(run, enemy.played.FindAll(c => c == swish).Count);
		}
		// A hit on the left ship plays the hit sound on the user source, which never got swish.
		Assert.True(Host.RunUntil(() => inPlay.leftPlayer.mySpaceShip.shield < 100, 5f));
		Assert.Contains(GlobalSoundBank.instance.soundHit, user.played);
		Assert.DoesNotContain(swish, user.played);

		AudioSource music = sound.bgmAudio, next = FirstScene.Node("Music", sound.gameObject).AddComponent<AudioSource>();
		sound.SetBGMVolume(0.6f);
		// Swapping the music source stops the old one and gives the new one looping, no mute and
		// the 0.6 volume set just before.
		sound.SetBGMAudio(next);
		Assert.False(music.isPlaying);
		Assert.True(next.loop && !next.mute && next.volume == 0.6f);
		// Mute reaches the music source and both fighters' effect sources, and a music source set
		// afterwards starts muted too.
		sound.Mute();
		Assert.True(next.mute && user.mute && enemy.mute);
		AudioSource last = FirstScene.Node("Music 2", sound.gameObject).AddComponent<AudioSource>();
		sound.SetBGMAudio(last);
		Assert.True(last.mute);
	}
}
