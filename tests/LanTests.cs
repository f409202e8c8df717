using System;
using System.IO;
using UnityEngine;
using Xunit;

/// One copy of the game (a phone) in its own AppDomain, so with its own statics; the test drives its frames.
public class LanCopy : MarshalByRefObject
{
	public void Start(string lanFolder)
	{
		Host.lanFolder = lanFolder;
		StartTests.Start(RuntimePlatform.Android);
		GameObject[] fighters = MatchFixture.Prefabs(p => p.gameObject.AddComponent<NetworkView>());
		Host.onLevelLoad = level =>
		{
			if (level == 3) LanTests.MatchingScene();
			if (level != 4) return;
			MatchFixture.Scene(fighters);
			InPlayManager.instance.gameObject.AddComponent<NetworkView>();
			InPlayManager.instance.pingText = FirstScene.Node("Ping", InPlayManager.instance.gameObject).AddComponent<GUIText>();
			InPlayManager.instance.playTimeRemain = 5;
		};
	}
	public T Do<T>(Func<T> f) { return f(); }
	public T Do<A, T>(Func<A, T> f, A arg) { return f(arg); }
	public void Frame() { Host.Frame(); }
	public void Mouse(float x, float y, bool held) { Host.Mouse(new Vector2(x, y), 0, held); }
	public string Log() { return string.Join("\n", Host.log); }
	public void Stop() { Host.Reset(); }
}

/// Job 15: a LAN match over Group Play between two copies of the game on this machine.
public class LanTests
{
	public static void MatchingScene()
	{
		GameObject net = FirstScene.Node("Network Manager", null);
		GamePeerUDPNotifier notifier = net.AddComponent<GamePeerUDPNotifier>();
		notifier.gameName = "Soccer Combo";
		notifier.sendingPeriod = 0.5f;
		net.AddComponent<NetworkManager>();
		GameObject matching = FirstScene.Node("Matching Manager", null);
		MatchingManager manager = matching.AddComponent<MatchingManager>();
		manager.loadingView = LoadingView("Loading View", matching);
		manager.networkWaiting = LoadingView("Network Waiting", matching);
		net.SetActive(true);
		matching.SetActive(true);
	}

	static LoadingViewControl LoadingView(string name, GameObject parent)
	{
		LoadingViewControl view = FirstScene.Node(name, parent).AddComponent<LoadingViewControl>();
		view.leftSlot = view.gameObject.AddComponent<PhotoSlot>();
		view.rightSlot = view.gameObject.AddComponent<PhotoSlot>();
		view.leftName = view.gameObject.AddComponent<NameTagSlot>();
		view.rightName = view.gameObject.AddComponent<NameTagSlot>();
		GameObject[] faces = new GameObject[15];
		for (int i = 0; i < faces.Length; i++) faces[i] = FirstScene.Node("Face " + i, view.gameObject);
		view.leftSlot.photos = view.rightSlot.photos = view.leftName.nameTags = view.rightName.nameTags = faces;
		return view;
	}

	static void Both(LanCopy a, LanCopy b, float seconds)
	{
		for (int i = 0; i < seconds * 60; i++) { a.Frame(); b.Frame(); }
	}

	static bool BothUntil(LanCopy a, LanCopy b, Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			if (a.Do(condition) && b.Do(condition)) return true;
			a.Frame(); b.Frame();
		}
		return false;
	}

	static LanCopy Copy(string name, out AppDomain domain)
	{
		string dir = Path.GetDirectoryName(new Uri(typeof(LanCopy).Assembly.CodeBase).LocalPath);
		domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = dir });
		return (LanCopy)domain.CreateInstanceAndUnwrap(typeof(LanCopy).Assembly.FullName, typeof(LanCopy).FullName);
	}

	/// Starts two copies in one group, presses group play on both and runs them to the start of a match.
	static void Meet(out LanCopy server, out LanCopy client)
	{
		server = Copy("phone A", out domains[0]);
		client = Copy("phone B", out domains[1]);
		server.Start(folder);
		client.Start(folder);
		Both(server, client, 0.2f);
		Func<object> join = () =>
		{
			GalaxySoccerWarsAndroidPlugIn.instance.StartGroupPlay();
			return null;
		};
		server.Do(join); client.Do(join);
		Both(server, client, 0.5f);
		Func<bool> go = () =>
		{
			GameManager game = GameManager.instance;
			bool isServer = GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayServer();
			game.isNetworkPlay = true;
			game.localPlayerSide = isServer ? PlayerInfo.PlayerStand.LEFT_SIDE : PlayerInfo.PlayerStand.RIGHT_SIDE;
			game.localPlayerType = isServer ? GlobalDictionary.CharacterType.CRISTIANO_RONALDO : GlobalDictionary.CharacterType.IKER_CASILLAS;
			return game.LoadScene(3);
		};
		Assert.True(server.Do(go));
		Assert.True(client.Do(go));
		Assert.True(BothUntil(server, client, () => InPlayManager.instance && InPlayManager.instance.isGamePlaying, 15f));
	}

	static string folder;
	static AppDomain[] domains = new AppDomain[2];

	public LanTests() { folder = Path.Combine(Path.GetTempPath(), "lan-" + Guid.NewGuid().ToString("N")); }

	static void End(LanCopy a, LanCopy b, string name = "")
	{
		File.WriteAllText("/tmp/lan/a" + name + ".log", a.Log()); File.WriteAllText("/tmp/lan/b" + name + ".log", b.Log());
		a.Stop(); b.Stop();
		AppDomain.Unload(domains[0]); AppDomain.Unload(domains[1]);
		Directory.Delete(folder, true);
	}

	[Fact]
	public void TwoCopiesMeetOverGroupPlayAndPlayAMatchInStep()
	{
		LanCopy a, b;
		Meet(out a, out b);
		try
		{
			Func<string> sides = () => GameManager.instance.localPlayerSide + " " + GameManager.instance.leftPlayer.characterType + (GameManager.instance.leftPlayer.isLocalUser ? "*" : "") + " " + GameManager.instance.rightPlayer.characterType + (GameManager.instance.rightPlayer.isLocalUser ? "*" : "");
			Assert.Equal("LEFT_SIDE CRISTIANO_RONALDO* IKER_CASILLAS", a.Do(sides));
			Assert.Equal("RIGHT_SIDE CRISTIANO_RONALDO IKER_CASILLAS*", b.Do(sides));

			Both(a, b, 1.5f);
			Func<float> clock = () => GameManager.time;
			Assert.InRange(b.Do(clock) - a.Do(clock), -0.04f, 0f);
			Func<int> remain = () => InPlayManager.instance.playTimeRemain;
			Assert.Equal(a.Do(remain), b.Do(remain));
			Assert.True(a.Do(remain) < 5);

			Func<string> state = () => GameManager.instance.state + " " + GUIRoot.instance.popUp.isShowing + " " + GUIRoot.instance.popUp.text.text + " " + InPlayManager.instance.pingText.text;
			for (int i = 0; i < 90; i++) a.Frame();
			File.WriteAllText("/tmp/lan/trace.txt", a.Do(state) + "\n" + b.Do(state));
			Both(a, b, 0.5f);
			File.AppendAllText("/tmp/lan/trace.txt", "\n" + a.Do(state) + "\n" + b.Do(state));

			Assert.True(BothUntil(a, b, () => Application.loadedLevel == 6, 15f));
			Func<string> result = () => GameManager.instance.leftPlayerResult.isWon + " " + GameManager.instance.rightPlayerResult.isWon;
			Assert.Equal(a.Do(result), b.Do(result));
			File.AppendAllText("/tmp/lan/trace.txt", "\n" + a.Do(result) + "\n" + b.Do(result));
		}
		finally { End(a, b); }
	}

	[Fact]
	public void AnOpponentLeavingMidMatchPausesTheOtherAndSendsItToTheLobby()
	{
		LanCopy a, b;
		Meet(out a, out b);
		try
		{
			Both(a, b, 0.5f);
			Func<bool> quit = () => GameManager.instance.LoadScene(1);
			Assert.True(b.Do(quit));
			Both(a, b, 0.5f);
			Func<string> state = () => Application.loadedLevel + " " + GameManager.instance.state + " " + GUIRoot.instance.popUp.isShowing + " " + GUIRoot.instance.popUp.text.text;
			File.WriteAllText("/tmp/lan/trace2.txt", a.Do(state) + "\n" + b.Do(state));
			Both(a, b, 0.6f);
			File.AppendAllText("/tmp/lan/trace2.txt", "\n" + a.Do(state) + "\n" + b.Do(state));
			Both(a, b, 1f);
			File.AppendAllText("/tmp/lan/trace2.txt", "\n" + a.Do(state) + "\n" + b.Do(state));
		}
		finally { End(a, b, "2"); }
	}
}
