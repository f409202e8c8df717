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
		Host.onLevelLoad = level => { if (level == 3) LanTests.MatchingScene(); };
	}
	public T Do<T>(Func<T> f) { return f(); }
	public void Frame() { Host.Frame(); }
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

	[Fact]
	public void TwoCopiesMeetOverGroupPlayAndPlayAMatchInStep()
	{
		string folder = Path.Combine(Path.GetTempPath(), "lan-" + Guid.NewGuid().ToString("N"));
		AppDomain da, db;
		LanCopy a = Copy("phone A", out da), b = Copy("phone B", out db);
		try
		{
			a.Start(folder);
			b.Start(folder);
			Both(a, b, 0.2f);
			Func<object> join = () =>
			{
				GalaxySoccerWarsAndroidPlugIn.instance.StartGroupPlay();
				return null;
			};
			a.Do(join); b.Do(join);
			Both(a, b, 0.5f);
			Func<bool> go = () =>
			{
				GameManager game = GameManager.instance;
				bool server = GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayServer();
				game.isNetworkPlay = true;
				game.localPlayerSide = server ? PlayerInfo.PlayerStand.LEFT_SIDE : PlayerInfo.PlayerStand.RIGHT_SIDE;
				game.localPlayerType = server ? GlobalDictionary.CharacterType.LIONEL_MESSI : GlobalDictionary.CharacterType.WU_LEI;
				return game.LoadScene(3);
			};
			Assert.True(a.Do(go));
			Assert.True(b.Do(go));
			Assert.True(BothUntil(a, b, () => Application.loadedLevel == 4, 15f), a.Log() + "\n=====\n" + b.Log());
			Assert.Equal(GlobalDictionary.CharacterType.LIONEL_MESSI, b.Do(() => GameManager.instance.leftPlayerType));
			Assert.Equal(GlobalDictionary.CharacterType.WU_LEI, a.Do(() => GameManager.instance.rightPlayerType));
		}
		finally
		{
			File.WriteAllText("/tmp/lan/a.log", a.Log()); File.WriteAllText("/tmp/lan/b.log", b.Log());
			a.Stop(); b.Stop();
			AppDomain.Unload(da); AppDomain.Unload(db);
			Directory.Delete(folder, true);
		}
	}
}
