/*
 * Runs full matches built by MatchFixture and checks them with xUnit. Play keeps the match and
 * both players in static fields that every test reads, which works only because StartTests turns
 * off parallel test runs. Touch and Mouse send gestures through Host and wait for
 * SimpleGameInput's inputCount to rise, so each gesture has counted before the next assertion. The
 * tests advance time with Host.Run and RunUntil and check scores, fever, shields, balls and scene
 * loads. GestureInputMakesTapsAndSlides builds its own GestureInput and plays no match.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Type = GlobalDictionary.CharacterType;
using In = InputManager.InputState;

/// A single-play match, combo input, ball and counter, fever.
public class MatchTests
{
	static InPlayManager m;
	static PlayerInfo left, right;

	static void Play(Type leftType = Type.CRISTIANO_RONALDO, Type rightType = Type.LIONEL_MESSI, bool go = true)
	{
		m = MatchFixture.Match(leftType, rightType);
		left = GameManager.instance.leftPlayer;
		right = GameManager.instance.rightPlayer;
		// With go false, Play returns before play starts, so the caller can check the ready state
		// itself.
		if (go) Assert.True(Host.RunUntil(() => m.isGamePlaying, 2f));
	}

	/// <summary>
	/// Disabled balls are skipped, so a ball that has exploded but has not yet been destroyed is
	/// not found.
	/// </summary>
	static BallAttack BallOf(PlayerInfo owner) { return Object.FindObjectsOfType(typeof(BallAttack)).Cast<BallAttack>().FirstOrDefault(b => b.ballOwner == owner && b.enabled); }
	/// <summary>
	/// The shown digit is the name of the anchor's first child; for example "Digit 8(Clone)" means
	/// 8.
	/// </summary>
	static string Shown(DigitCounter d) { return d.anchor.transform.GetChild(0).name; }
	static SimpleGameInput input { get { return (SimpleGameInput)InputManager.instance; } }
	/// <summary>
	/// True once inputCount passes count within half a second.
	/// </summary>
	static bool Made(int count) { return Host.RunUntil(() => input.inputCount > count, 0.5f); }

	// A finger that lands, then moves by dy pixels (0 for a tap) and lifts.
	static void Touch(float dy)
	{
		int count = input.inputCount;
		Host.Touch(0, new Vector2(640, 360), TouchPhase.Began);
		Host.RunUntil(() => input.isTouching, 0.1f);
		// A tap ends the touch with this event; a slide sends Moved instead, and Made requires the
		// input to register while the finger is still down.
		Host.Touch(0, new Vector2(640, 360 + dy), dy == 0 ? TouchPhase.Ended : TouchPhase.Moved);
		Assert.True(Made(count));
		if (dy == 0) return;
		Host.Touch(0, new Vector2(640, 360 + dy), TouchPhase.Ended);
		Host.Frame();
	}

	// The mouse pressed, then held still (dy 0) or dragged by dy pixels, and released.
	static void Mouse(float dy)
	{
		int count = input.inputCount;
		Host.Mouse(new Vector2(400, 500));
		Host.RunUntil(() => input.isTouching, 0.1f);
		Host.Mouse(new Vector2(400, 500 + dy));
		Assert.True(Made(count));
		// The third argument false releases the button at the drag's end point.
		Host.Mouse(new Vector2(400, 500 + dy), 0, false);
		Host.Frame();
	}

	[Fact]
	public void MatchSpawnsCountsNinetySecondsAndEndsByShields()
	{
		Play(go: false);
		Assert.Equal(Type.CRISTIANO_RONALDO, left.characterType);
		Assert.Equal(Type.LIONEL_MESSI, right.characterType);
		Assert.True(left == m.leftPlayer && right == m.rightPlayer && right.stand == PlayerInfo.PlayerStand.RIGHT_SIDE);
		Assert.True(left.isLocalUser && !left.autoComboMode && !right.isLocalUser && right.autoComboMode);
		Assert.True(left.energyGuage == m.leftEnergyGuage && right.feverGuageBar == m.rightFeverGuageBar && left.counterSystem.counterButton == m.counterButtonLeft);
		Assert.True(m.leftPlayerPhoto.photos[1].activeSelf && m.rightPlayerNameTag.nameTags[2].activeSelf && !m.rightPlayerNameTag.nameTags[1].activeSelf);
		Assert.False(m.counterButtonRight.gameObject.activeSelf);
		Assert.Equal("Insert Coin", m.rightScore.text);
		Assert.True(m.ready.isOn && !m.go.isOn && !GameManager.instance.IsRunning());
		Assert.True(Host.RunUntil(() => m.isGamePlaying, 2f));
		// Unity's == treats a destroyed component as null, so this checks that Ready was destroyed
		// once play began.
		Assert.True(m.ready == null && m.go.isOn && GameManager.instance.IsRunning());

		Assert.Equal(90, m.timer.second);
		// One second of play takes the timer to 89, which the counters split into tens 8 and units
		// 9.
		Assert.True(Host.RunUntil(() => m.timer.second == 89, 1.1f));
		Assert.InRange(GameManager.time - m.playStartTime, 1f, 1.1f);
		Assert.Equal("Digit 8(Clone)", Shown(m.timer.digit10));
		Assert.Equal("Digit 9(Clone)", Shown(m.timer.digit1));
		Assert.True(Host.RunUntil(() => m.go == null, 1.5f));

		Assert.True(Host.RunUntil(() => !m.isGamePlaying, 120f, 0.05f));
		// At least 89.9 s of play with the timer at 0 shows the match ran to time, and the larger
		// shield then decides the winner.
		Assert.InRange(m.playingTime, 89.9f, 200f);
		Assert.Equal(0, m.timer.second);
		Assert.Equal("Digit 0(Clone)", Shown(m.timer.digit1));
		Assert.True(right.totalComboCount > 10 && left.mySpaceShip.shield < right.mySpaceShip.shield && left.mySpaceShip.shield > 0);
		GameManager.GameResult leftResult = GameManager.instance.leftPlayerResult, rightResult = GameManager.instance.rightPlayerResult;
		Assert.True(!leftResult.isWon && rightResult.isWon);
		Assert.True(leftResult.energy == (int)left.mySpaceShip.shield && rightResult.maxCombo == right.maxComboCount && rightResult.playScore == right.scoreEarn);
		Assert.True(m.youLose.gameObject.activeSelf && m.youLose.isOn && !m.youWin.gameObject.activeSelf);
		float end = Time.time;
		// Level 5 loads about six seconds after the match ends.
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 5, 7f));
		Assert.InRange(Time.time - end, 5.9f, 6.1f);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void RandomFightersAndAShieldAtZeroEndTheMatch()
	{
		Play(Type.Random, Type.Random);
		Assert.InRange(GlobalDictionary.GetIndex(left.characterType), 0, 5);
		Assert.InRange(GlobalDictionary.GetIndex(right.characterType), 0, 5);
		// A shield of 1 hit by a damage-2 ball ends at 0, not at -1, and the explosion ends the
		// match.
		right.mySpaceShip.shield = 1;
		BallAttack ball = ((GameObject)Object.Instantiate(left.myBall.physicsBallPrefab, right.transform.position + Vector3.up + Vector3.left, Quaternion.identity)).GetComponent<BallAttack>();
		ball.Shoot(right.mySpaceShip.transform, 15, 2, left, 0, true);
		Assert.True(Host.RunUntil(() => !m.isGamePlaying, 1f));
		Assert.True(right.mySpaceShip.isExploded && right.mySpaceShip.shield == 0);
		Assert.True(GameManager.instance.leftPlayerResult.isWon && !GameManager.instance.rightPlayerResult.isWon);
		Assert.True(m.youWin.gameObject.activeSelf && m.youWin.isOn);
		Assert.True(Host.RunUntil(() => m.gameOver.isOn, 4.1f));
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 5, 3.1f));
	}

	[Fact]
	public void InputWalksTheComboTree()
	{
		Play();
		ComboSystem combo = left.comboSystem;
		// These follow the fixture tree: Idle, then Up as Idle's first child, then Down as Up's
		// first child.
		ComboState idle = combo.root, up = idle.nodes[0].childNode, down = up.nodes[0].childNode;
		Assert.True(combo.currentState == idle && left.myBall.isReady);

		Touch(0);
		Assert.Equal(In.TOUCH, input.lastState);
		Assert.True(combo.currentState == up && left.comboCount == 1 && left.impactCount == 1 && left.scoreEarn == 100);
		// Waiting until frame 17 lets the UP slide land on Up's impact frame 20, which adds 200
		// points (100 to 300) and a second impact.
		Host.RunUntil(() => up.currentFrame >= 17, 1f);
		Touch(100);
		Assert.Equal(In.UP, input.lastState);
		Assert.True(up.isImpact && left.impactCount == 2 && left.scoreEarn == 300);
		Assert.True(Host.RunUntil(() => combo.currentState == down, 0.5f));
		Mouse(-100);
		Assert.Equal(In.DOWN, input.lastState);
		// The DOWN drag misses Down's impact, so it adds only 30 (300 to 330) and impactCount
		// stays at 2.
		Assert.True(down.inputSuccess && !down.isImpact && left.impactCount == 2 && left.comboCount == 3 && left.scoreEarn == 330);
		Assert.True(Host.RunUntil(() => BallOf(left) != null, 1f));
		// The shot adds 300 (330 to 630) and raises fever to 11.
		Assert.True(BallOf(left).target == right.mySpaceShip.transform && left.scoreEarn == 630 && left.fever == 11);
		Assert.True(Host.RunUntil(() => combo.currentState == idle && left.myBall.isReady, 2f));

		// A held mouse press is a tap; the combo carries over, so comboCount goes from 3 to 4.
		Mouse(0);
		Assert.Equal(In.TOUCH, input.lastState);
		Assert.True(combo.currentState == up && left.comboCount == 4);
		Host.RunUntil(() => up.currentFrame >= 10, 1f);
		// Up expects UP, so this DOWN slide fails: comboCount resets to 0, maxComboCount keeps 4,
		// and fever rises from 11 to 13.
		Touch(-100);
		Assert.True(up.inputFail && left.comboCount == 0 && left.maxComboCount == 4 && left.fever == 13);
		Assert.True(Host.RunUntil(() => combo.currentState == idle && left.myBall.isReady, 2f));

		// A tap with no follow-up lets Up time out; totalComboCount is 4 + 1 = 5 and the score is
		// 1130.
		Touch(0);
		Assert.True(combo.currentState == up && left.comboCount == 1);
		Assert.True(Host.RunUntil(() => combo.currentState == idle, 1f));
		Assert.Contains(Host.log, line => line.StartsWith("TIMED OUT") && line.EndsWith(" in Up"));
		Assert.Equal(0, left.comboCount);
		Assert.Equal(5, left.totalComboCount);
		Assert.Equal(1130, left.scoreEarn);

		// A second finger resting inside an ignored area leaves the position to the first.
		input.ignoreArea = new[] { new Rect(0, 0, 200, 200) };
		// Finger 1 lands first inside the ignored rect; the current position then comes from
		// finger 0 at the centre, 640,360, which normalises to (0.5, 0.5) on a 1280 by 720 screen.
		Host.Touch(1, new Vector2(100, 100), TouchPhase.Began);
		Host.Touch(0, new Vector2(640, 360), TouchPhase.Began);
		Host.Run(0.05f);
		Assert.Equal(new Vector2(0.5f, 0.5f), input.current);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void GestureInputMakesTapsAndSlides()
	{
		StartTests.Start();
		// The title and the old input manager are removed so that the instance becomes the new
		// GestureInput.
		Object.DestroyImmediate(GameObject.Find("Title"));
		Object.DestroyImmediate(InputManager.instance.gameObject);
		GestureInput gesture = new GameObject("Gesture Input").AddComponent<GestureInput>();
		Assert.True(InputManager.instance == gesture);
		System.Func<Vector2, Vector2, bool, In> gest = (from, to, finger) =>
		{
			if (finger) Host.Touch(0, from, TouchPhase.Began); else Host.Mouse(from);
			Host.Run(0.03f);
			if (finger) Host.Touch(0, to, TouchPhase.Ended); else Host.Mouse(to);
			Host.Run(0.05f);
			if (!finger) Host.Mouse(to, 0, false);
			Host.Run(0.15f);
			return gesture.GetInput();
		};
		Vector2 center = new Vector2(640, 360);
		Assert.Equal(In.TOUCH, gest(center, center, true));
		Assert.Equal(In.UP, gest(center, center + new Vector2(0, 150), true));
		Assert.Equal(In.DOWN, gest(center, center - new Vector2(0, 150), false));
		// A 300-pixel horizontal drag gives NONE and leaves lastState at the earlier DOWN; all
		// four gestures add to touchingCount.
		Assert.Equal(In.NONE, gest(center, center + new Vector2(300, 0), false));
		Assert.Equal(GestureInput.INPUT.NONE, gesture.input);
		Assert.Equal(In.DOWN, gesture.lastState);
		Assert.Equal(4, gesture.touchingCount);
	}

	[Fact]
	public void CounterCatchesTheBallAndKicksItBackOtherwiseTheShieldDrops()
	{
		Play();
		BallAttack ball = null;
		// Waits for the CPU side to fire at the left ship.
		Assert.True(Host.RunUntil(() => (ball = BallOf(right)) != null, 5f));
		Assert.True(ball.target == left.mySpaceShip.transform && ball.speed == 15f && m.counterButtonLeft.IsActive());
		Host.Run(0.1f);
		Vector3 from = ball.transform.position;
		float time = GameManager.time, before = Vector3.Distance(from, left.mySpaceShip.transform.position);
		Host.Run(0.2f);
		float moved = Vector3.Distance(from, ball.transform.position);
		// Speed is measured from the distance covered over 0.2 s of game time; the matching drop
		// in distance to the ship shows the ball flies straight at it.
		Assert.InRange(moved / (GameManager.time - time), 14.9f, 15.1f);
		Assert.InRange(before - Vector3.Distance(ball.transform.position, left.mySpaceShip.transform.position), moved - 0.01f, moved + 0.01f);

		// The button stays held until it is released further down.
		Host.Mouse(MatchFixture.leftCounterButton);
		// A caught ball loses its owner and is held 1.5 to 2.5 units from the ship; the catch
		// counts one counter and leaves fever at 10.
		Assert.True(Host.RunUntil(() => ball.ballOwner == null, 2f));
		Assert.InRange(Vector3.Distance(ball.transform.position, left.mySpaceShip.transform.position), 1.5f, 2.5f);
		Assert.True(left.counterCount == 1 && left.fever == 10);
		Assert.True(Host.RunUntil(() => ball.ballOwner == left, 1f));
		Assert.NotNull(GameObject.Find("Counter Body"));
		// The kicked-back ball flies at 18 instead of 15 and does 2.2 damage instead of 2.
		Assert.True(Host.RunUntil(() => ball.target == right.mySpaceShip.transform, 2f));
		Assert.InRange(ball.speed, 17.99f, 18.01f);
		Assert.InRange(ball.damage, 2.199f, 2.201f);
		Assert.Equal(100f, left.mySpaceShip.shield);
		Host.Mouse(MatchFixture.leftCounterButton, 0, false);

		// A later uncountered hit of damage 2 takes the shield to 98, the gauge to 98/100 = 0.98
		// and the result energy to 98.
		Assert.True(Host.RunUntil(() => left.mySpaceShip.shield < 100f, 6f));
		Assert.Equal(98f, left.mySpaceShip.shield);
		Assert.Equal(0.98f, left.energyGuage.guage);
		Assert.Equal(98, GameManager.instance.leftPlayerResult.energy);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void BallsMeetingHeadOnExplodeGoingTheSameWayTheyBump()
	{
		Play();
		// Fires a physics ball from (x, 1, 0) at the other player's ship.
		System.Func<PlayerInfo, float, float, BallAttack> fire = (owner, x, speed) =>
		{
			GameObject ball = (GameObject)Object.Instantiate(owner.myBall.physicsBallPrefab, new Vector3(x, 1, 0), Quaternion.identity);
			ball.GetComponent<BallAttack>().Shoot(GameManager.instance.GetTheOther(owner).mySpaceShip.transform, speed, 2, owner, 0, true);
			return ball.GetComponent<BallAttack>();
		};
		// This ball is held off to the side so that the counter check can be shown to survive the
		// crash below.
		BallAttack held = fire(right, 8, 5);
		held.transform.position = new Vector3(8, 1, 6);
		Assert.True(left.counterSystem.CheckBall(held));
		// Two balls at speed 15 start at x -3 and x 3 and meet head-on near x 0.
		BallAttack a = fire(left, -3, 15), b = fire(right, 3, 15);
		Assert.True(Host.RunUntil(() => !a.enabled, 0.5f));
		Assert.False(b.enabled);
		Assert.True(left.counterSystem.CheckBall(held) && m.counterButtonLeft.IsActive());
		Assert.True(Mathf.Abs(a.transform.position.x) < 0.5f && GameObject.Find("effectBallCrash(Clone)") != null);
		Assert.Contains(GlobalSoundBank.instance.soundBallCrash, left.sfxPlayer.audio.played);
		// After 0.55 s both crashed balls have been destroyed and compare equal to null.
		Host.Run(0.55f);
		Assert.True(a == null && b == null);

		// The slow ball, with no owner, is overtaken from behind by the fast one; both stay
		// enabled because balls moving the same way only bump.
		BallAttack slow = fire(left, -5, 5), fast = fire(left, -7, 15);
		slow.SetOwner(null);
		Assert.True(Host.RunUntil(() => fast.transform.position.x > slow.transform.position.x, 0.5f));
		Assert.True(slow.enabled && fast.enabled);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void FeverShootsUncounterableBallsTheOtherSideDefends()
	{
		Play();
		// Fever 90 shows as 0.9 on the gauge; once fever starts the gauge reads 1.
		right.FeverUp(90);
		Assert.Equal(0.9f, m.rightFeverGuageBar.guage);
		Assert.True(Host.RunUntil(() => right.isFever, 5f));
		Assert.Equal(1f, m.rightFeverGuageBar.guage);
		Assert.True(Host.RunUntil(() => left.isFeverDefense, 0.1f));
		Assert.True(right.comboSystem.currentState == right.feverRoot && left.comboSystem.currentState == left.feverDefenseRoot);
		Assert.Equal(GlobalSoundBank.instance.soundFeverBGM, JukeBox.instance.audio.clip);
		// The match timer pauses while fever lasts.
		Assert.True(left.galaxyShield != null && !left.myBall.animationBall.renderer.enabled && !m.isGameTimeCountGoing);

		BallAttack first = BallOf(right);
		Assert.False(first.isCounterable);
		Assert.True(m.defenseButtonLeft.gameObject.activeSelf && m.defenseButtonLeft.IsActive());
		Host.Mouse(MatchFixture.leftDefenseButton);
		Assert.True(Host.RunUntil(() => right.fever < 100f, 3f));
		Assert.True(right.comboSystem.currentState == right.feverRoot.nodes[0].childNode && right.isFever);
		// The first fever shot spends a third of the fever, taking it from 100 to about 66.67.
		Assert.InRange(right.fever, 66.6f, 66.7f);
		Assert.False(BallOf(right).isCounterable);
		// Every defended ball counts as a counter, and the shield stays at 100.
		Assert.True(Host.RunUntil(() => left.counterCount == 2 && BallOf(right) == null, 3f));
		Assert.True(first == null && left.isFeverDefense && left.mySpaceShip.shield == 100f);
		Assert.False(m.defenseButtonLeft.gameObject.activeSelf);
		Host.Mouse(MatchFixture.leftDefenseButton, 0, false);

		Assert.True(Host.RunUntil(() => !right.isFever, 2f));
		Host.Frame();
		// Once fever ends its value returns to 0 and the match timer runs again.
		Assert.True(!left.isFeverDefense && left.galaxyShield == null && right.fever == 0f && m.isGameTimeCountGoing);
		Assert.True(left.comboSystem.currentState == left.comboSystem.root && left.myBall.animationBall.renderer.enabled);
		Assert.True(Host.RunUntil(() => JukeBox.instance.audio.clip == GlobalSoundBank.instance.soundInPlayBGM, 1f));

		// The CPU defends in auto mode on Defense, which has no children to pick from.
		right.isOneWayMode = false;
		left.FeverUp(100);
		Assert.True(Host.RunUntil(() => right.comboSystem.currentState == right.feverDefenseRoot, 5f));
		Host.Run(0.5f);
		Assert.Empty(Host.exceptions);
	}
}
