using System;
using System.IO;
using System.Reflection;
using com.quavilor.renlavex;
using UnityEngine;
using Xunit;

/// One copy of the game (a phone) in its own AppDomain, so with its own statics; the test drives its frames
/// and runs code in it through Do (lambdas that capture nothing, so that they cross to the copy).
public class LanCopy : MarshalByRefObject
{
	/// Starts the game on Android with a Group Play device that meets the other copies in folder, and opens the lobby.
	public void Start(string folder)
	{
		Host.lanFolder = folder;
		StartTests.Start(RuntimePlatform.Android);
		GSWAndroidPlugIn.getInstance(com.unity3d.player.UnityPlayer.currentActivity).groupPlaySupported = true;
		GameObject[] fighters = MatchFixture.Prefabs(p => p.gameObject.AddComponent<NetworkView>());
		Host.onLevelLoad = level =>
		{
			if (level == 1) LobbyTests.BuildLobby();
			if (level == 3) MatchingScene();
			if (level != 4) return;
			MatchFixture.Scene(fighters);
			InPlayManager inPlay = InPlayManager.instance;
			inPlay.gameObject.AddComponent<NetworkView>();
			inPlay.pingText = FirstScene.Node("Ping", inPlay.gameObject).AddComponent<GUIText>();
			inPlay.playTimeRemain = 6;
		};
		GameManager.instance.LoadScene(1);
	}

	// Scene 3: NetworkManager with its notifier, and MatchingManager with its two loading views.
	static void MatchingScene()
	{
		GameObject net = FirstScene.Node("Network Manager", null);
		GamePeerUDPNotifier notifier = net.AddComponent<GamePeerUDPNotifier>();
		notifier.gameName = "Soccer Combo";
		notifier.sendingPeriod = 0.5f;
		net.AddComponent<NetworkManager>();
		GameObject matching = FirstScene.Node("Matching Manager", null);
		MatchingManager manager = matching.AddComponent<MatchingManager>();
		manager.loadingView = LobbyTests.LoadingView("Loading View", false);
		manager.networkWaiting = LobbyTests.LoadingView("Network Waiting", true);
		manager.loadingView.gameObject.SetActive(true);
		manager.networkWaiting.gameObject.SetActive(true);
		net.SetActive(true);
		matching.SetActive(true);
	}

	public T Do<T>(Func<T> f) { return f(); }
	public void Frame() { Host.Frame(); }
	/// Gives a touch of one finger at a screen point.
	public void Touch(float x, float y, TouchPhase phase) { Host.Touch(0, new Vector2(x, y), phase); }
	public void Stop() { Host.Reset(); }
}

/// Two phones meet over Group Play and play a match in step; here two copies of the game on this machine.
public class LanTests : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "lan-" + Guid.NewGuid().ToString("N"));
	readonly AppDomain[] domains = new AppDomain[2];
	readonly LanCopy a, b;      // a presses group play first, so it is the group's server

	public LanTests()
	{
		string dir = Path.GetDirectoryName(new Uri(typeof(LanCopy).Assembly.CodeBase).LocalPath);
		for (int i = 0; i < 2; i++)
			domains[i] = AppDomain.CreateDomain("phone " + i, null, new AppDomainSetup { ApplicationBase = dir });
		a = (LanCopy)domains[0].CreateInstanceAndUnwrap(typeof(LanCopy).Assembly.FullName, typeof(LanCopy).FullName);
		b = (LanCopy)domains[1].CreateInstanceAndUnwrap(typeof(LanCopy).Assembly.FullName, typeof(LanCopy).FullName);
	}

	public void Dispose()
	{
		a.Stop();
		b.Stop();
		foreach (AppDomain d in domains) AppDomain.Unload(d);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	// Runs both copies frame by frame, in turn, for the given seconds or until the condition holds in both.
	bool Both(float seconds, Func<bool> until = null)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			if (until != null && a.Do(until) && b.Do(until)) return true;
			a.Frame();
			b.Frame();
		}
		return until != null && a.Do(until) && b.Do(until);
	}

	void Tap(LanCopy copy, float x, float y)
	{
		copy.Touch(x, y, TouchPhase.Began);
		Both(0.1f);
		copy.Touch(x, y, TouchPhase.Ended);
		Both(0.1f);
	}

	/// From the lobby, a picks another character, both press group play (a first), and both run to the match.
	void Meet()
	{
		a.Start(folder);
		b.Start(folder);
		Both(0.3f);
		Tap(a, 140, 360);                   // the left arrow: a picks LIONEL_MESSI, b keeps IKER_CASILLAS
		Both(0.6f);
		Tap(a, 640, 60);                    // group play
		Tap(b, 640, 60);
		a.Touch(640, 650, TouchPhase.Began);            // a touch skips the two tutorial hints
		b.Touch(640, 650, TouchPhase.Began);
		Assert.True(Both(8f, () => Application.loadedLevel == 3));
		a.Touch(640, 650, TouchPhase.Ended);
		b.Touch(640, 650, TouchPhase.Ended);
		Assert.True(Both(15f, () => InPlayManager.instance && InPlayManager.instance.isGamePlaying));
	}

	[Fact]
	public void TwoPhonesMeetOverGroupPlayAndPlayAMatchInStep()
	{
		Meet();
		Func<string> sides = () => GameManager.instance.leftPlayer.characterType + (GameManager.instance.leftPlayer.isLocalUser ? "*" : "") + " " + GameManager.instance.rightPlayer.characterType + (GameManager.instance.rightPlayer.isLocalUser ? "*" : "");
		Assert.Equal("LIONEL_MESSI* IKER_CASILLAS", a.Do(sides));
		Assert.Equal("LIONEL_MESSI IKER_CASILLAS*", b.Do(sides));

		// A combo made on a (TOUCH, UP, DOWN, then the shot) is mirrored on b, and the shot's damage is the same on both.
		Func<string> fight = () => GameManager.instance.leftPlayer.comboSystem.currentState.name + " " + GameManager.instance.leftPlayer.scoreEarn + " " + GameManager.instance.leftPlayer.fever + " " + GameManager.instance.rightPlayer.mySpaceShip.shield;
		float[] from = { 400, 300, 400 }, to = { 400, 400, 300 };
		string[] node = { "Combo", "Up", "Down" };
		for (int step = 0; step < 3; step++)
		{
			for (int i = 0; i < 120 && !a.Do(fight).StartsWith(node[step] + " "); i++) Both(1 / 60f);
			Both(0.15f);
			a.Touch(640, from[step], TouchPhase.Began);
			Both(1 / 60f);
			a.Touch(640, to[step], TouchPhase.Moved);
			Both(1 / 60f);
			a.Touch(640, to[step], TouchPhase.Ended);
			Both(2 / 60f);
			Assert.Equal(a.Do(fight), b.Do(fight));
		}
		Assert.True(Both(2f, () => GameManager.instance.rightPlayer.mySpaceShip.shield < 100));
		Assert.EndsWith(" 450 11 98", a.Do(fight));
		Assert.Equal(a.Do(fight), b.Do(fight));

		// While b is stalled, a's ping shows the clock's lag, and past the limit a pauses with the bad-network
		// pop-up until b's clock comes back.
		Func<string> network = () => GameManager.instance.state + " " + GUIRoot.instance.popUp.isShowing;
		Func<int> ping = () => int.Parse(InPlayManager.instance.pingText.text.Substring(5));
		Assert.InRange(a.Do(ping), 0, 50);
		for (int i = 0; i < 45; i++) a.Frame();
		Assert.InRange(a.Do(ping), 550, 800);
		Assert.Equal("GAMESTATE_RUNNING False", a.Do(network));
		for (int i = 0; i < 75; i++) a.Frame();
		Assert.InRange(a.Do(ping), 1300, 1450);
		Assert.Equal("GAMESTATE_PAUSE True", a.Do(network));
		Assert.Equal("Paused\n\nNetwork is unstable.", a.Do(() => GUIRoot.instance.popUp.text.text));
		Both(0.3f);
		Assert.InRange(a.Do(ping), 0, 50);
		Assert.Equal("GAMESTATE_RUNNING False", a.Do(network));

		// The clock (stopped on a while it paused) and the remaining time follow the server.
		Func<float> clock = () => GameManager.time;
		Assert.InRange(b.Do(clock) - a.Do(clock), -0.04f, 0f);
		Func<string> remain = () => InPlayManager.instance.playTimeRemain + " " + InPlayManager.instance.timer.second + " " + InPlayManager.instance.timer.digit1.countForDebug;
		Assert.Equal(a.Do(remain), b.Do(remain));

		// The match ends on both by time, with the same result.
		Assert.True(Both(12f, () => Application.loadedLevel == 6));
		Func<string> result = () => GameManager.instance.leftPlayerResult.isWon + " " + GameManager.instance.rightPlayerResult.isWon + " " + Network.peerType + " " + Host.exceptions.Count;
		Assert.Equal("True False Disconnected 0", a.Do(result));
		Assert.Equal("True False Disconnected 0", b.Do(result));
	}

	[Fact]
	public void AnOpponentLeavingMidMatchPausesTheOtherWithThePopUpAndSendsItToTheLobby()
	{
		Meet();
		// b plays by itself; once its ball flies, a's side plays by itself too and always catches, and b learns of the catch.
		b.Do(() => GameManager.instance.localUser.autoComboMode = true);
		Assert.True(Both(3f, () => GameManager.instance.leftPlayer.counterSystem.HavingBall()));
		a.Do(() => GameManager.instance.localUser.autoComboMode = GameManager.instance.localUser.counterSystem.debugAlwaysCounter = true);
		Assert.True(Both(2f, () => GameManager.instance.leftPlayer.counterCount == 1));
		Both(0.5f);
		Assert.True(b.Do(() => GameManager.instance.LoadScene(1)));     // the quit banner's quit
		Func<string> state = () => Application.loadedLevel + " " + GameManager.instance.state + " " + (GUIRoot.instance.popUp.isShowing ? GUIRoot.instance.popUp.text.text.Replace('\n', ' ') : "");
		Both(0.9f);
		Assert.Equal("4 GAMESTATE_RUNNING ", a.Do(state));
		Both(0.2f);
		Assert.Equal("4 GAMESTATE_PAUSE GroupPlay Disconnected. The opponent has left the match.", a.Do(state));
		Assert.True(Both(1.2f, () => Application.loadedLevel == 1));
		Assert.Equal(NetworkPeerType.Disconnected, a.Do(() => Network.peerType));
		Assert.Equal(0, a.Do(() => Host.exceptions.Count) + b.Do(() => Host.exceptions.Count));
	}

	[Fact]
	public void TheNotifierStoppedAndStartedWithinAPeriodSendsOncePerPeriod()
	{
		StartTests.Start(RuntimePlatform.Android);
		GamePeerUDPNotifier notifier = new GameObject("Notifier").AddComponent<GamePeerUDPNotifier>();
		notifier.gameName = "Soccer Combo";
		notifier.sendingPeriod = 0.5f;
		notifier.SetGamePeerListener((address, guid, message) => { });
		notifier.StartMonitor();
		notifier.SendPeerMessage("Connect to me baby.");
		Host.Run(0.2f);
		notifier.StopMonitor();
		notifier.StartMonitor();
		notifier.SendPeerMessage("Connect to me baby.");
		Host.Run(0.9f);
		Assert.Equal(1, notifier.sendCount);
	}

	[Fact]
	public void APlayerLeavingBeforeTheMatchPlaysLeavesTheNextLeavingHandled()
	{
		InPlayManager inPlay = MatchFixture.Match();
		Host.SetPlatform(RuntimePlatform.Android);      // no group play: the manager opens nothing
		GameObject net = FirstScene.Node("Network Manager", null);
		net.AddComponent<GamePeerUDPNotifier>();
		NetworkManager manager = net.AddComponent<NetworkManager>();
		net.SetActive(true);
		Host.Frame();
		// Unity's callback for a player who leaves: first while the match is not yet playing, then while it plays.
		Action leave = () => typeof(NetworkManager).GetMethod("OnPlayerDisconnected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { new NetworkPlayer() });
		leave();
		Host.Run(1.1f);
		Assert.False(inPlay.isGamePlaying);
		Assert.True(Host.RunUntil(() => inPlay.isGamePlaying, 5f));
		leave();
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 1, 2.5f));
	}

	[Fact]
	public void LeavingAMatchPausedByTheBadNetworkTakesItsPopUpAway()
	{
		Meet();
		for (int i = 0; i < 120; i++) a.Frame();        // b stalls: a pauses with the bad-network pop-up
		Assert.True(a.Do(() => GUIRoot.instance.popUp.isShowing));
		Assert.True(a.Do(() => GameManager.instance.LoadScene(1)));
		a.Frame();
		Assert.Equal("1 False", a.Do(() => Application.loadedLevel + " " + GUIRoot.instance.popUp.isShowing));
	}
}
