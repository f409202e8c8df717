/*
 * Starts the game from the first scene and checks the title screen, pause and resume, time speed,
 * restart, quit and the network pop-ups that GameManager drives. Start resets Host to a platform,
 * points prefs at a fresh temp file, builds the first scene and runs one frame; the match tests
 * call it first as well. The assembly attribute turns off parallel test runs, because Host and the
 * manager instances are shared across tests.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// The start and title, and the game state the managers keep.
public class StartTests
{
	public static void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Host.Reset(platform);
		Host.echo = false;
		// A new temp file for each start keeps saved prefs from carrying over between tests.
		Host.prefsPath = Path.GetTempFileName();
		FirstScene.Build();
		Host.Frame();
	}

	[Fact]
	public void TitleFadesInAndTouchLoadsTheLobby()
	{
		Start();
		GameObject managers = GameManager.instance.gameObject;
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, GameManager.instance.state);
		GUITexture title = GameObject.Find("Title").guiTexture;
		Host.Run(1f);
		// The title's alpha is about half after one second and still rising at 1.5 s.
		float alpha = title.color.a;
		Assert.InRange(alpha, 0.4f, 0.6f);
		Host.Run(0.5f);
		Assert.True(title.color.a > alpha);
		Host.Touch(0, new Vector2(100, 100), TouchPhase.Began);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(managers == GameManager.instance.gameObject && GUIRoot.instance != null && SoundManager.instance != null);
		Assert.Null(GameObject.Find("Title"));
		Host.Run(0.1f);
		Assert.Equal(GameManager.GameState.GAMESTATE_READY, GameManager.instance.state);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void TitleTimesOutAfterFiveSeconds()
	{
		Start();
		// No load happens by 4.9 s, and level 1 has loaded by 5.2 s.
		Host.Run(4.9f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 1, 0.3f));
	}

	[Fact]
	public void PauseResumeAfterDelayAndTimeSpeed()
	{
		Start();
		GameManager game = GameManager.instance;
		float before = GameManager.time;
		Host.Run(1f);
		Assert.InRange(GameManager.time - before, 0.98f, 1.02f);
		game.SetTimeSpeed(2f);
		before = GameManager.time;
		Host.Run(1f);
		// At speed 2, one second of real time advances GameManager.time by two.
		Assert.InRange(GameManager.time - before, 1.98f, 2.02f);
		game.PauseGame();
		// A second pause leaves the game paused, and the resume delay of 0.5 s holds: still paused
		// at 0.45 s and running by 0.55 s, with speed 2 kept.
		game.PauseGame();
		before = GameManager.time;
		Host.Run(0.5f);
		Assert.Equal(before, GameManager.time);
		Assert.Equal(GameManager.GameState.GAMESTATE_PAUSE, game.state);
		game.ResumeGame(0.5f);
		Host.Run(0.45f);
		Assert.Equal(GameManager.GameState.GAMESTATE_PAUSE, game.state);
		Host.Run(0.1f);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, game.state);
		Assert.Equal(2f, game.timeSpeed);
		game.SetTimeSpeedDefault();
		Assert.Equal(1f, game.timeSpeed);
	}

	[Fact]
	public void RestartReloadsTheMatchSceneAndQuitQuits()
	{
		Start();
		GameManager game = GameManager.instance;
		game.RestartGame();
		game.RestartGame();
		// The restart takes effect on the next frame; the message queue stays off until the load,
		// then comes back on.
		Assert.False(Network.isMessageQueueRunning);
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(Network.isMessageQueueRunning);
		game.isNetworkPlay = true;
		// With network play set, the restart loads level 3 and keeps the network flag.
		game.RestartGame();
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(game.isNetworkPlay);
		game.QuitGame();
		Assert.True(Host.quitRequested);
		Assert.Equal(GameManager.GameState.GAMESTATE_END, game.state);
	}

	[Fact]
	public void BadNetworkPopUpShowsOnceAndTimesOut()
	{
		Start();
		GameManager game = GameManager.instance;
		SimplePopUp popUp = GUIRoot.instance.popUp;
		game.BadNetworking();
		Assert.True(popUp.isShowing && popUp.gameObject.activeSelf);
		Assert.Equal("Paused\n\nNetwork is unstable.", popUp.text.text);
		Assert.Equal(GameManager.GameState.GAMESTATE_PAUSE, game.state);
		popUp.text.text = "";
		// A second call while the pop-up is showing does not rewrite the text, as the blanked text
		// shows.
		game.BadNetworking();
		Assert.Equal("", popUp.text.text);
		Host.Run(10.1f);
		// The pop-up hides itself after 10 s, but the bad-network flag and the pause stay until
		// NetworkingRestored.
		Assert.False(popUp.isShowing);
		Assert.True(game.isBadNetworking);
		game.NetworkingRestored();
		Assert.False(game.isBadNetworking);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, game.state);
	}

	[Fact]
	public void DisconnectShowsOkPopUpThatOkCloses()
	{
		Start();
		GameManager game = GameManager.instance;
		SimplePopUp popUp = GUIRoot.instance.popUp;
		game.NetworkDisconnected();
		Assert.True(popUp.okAvailable && popUp.ok.gameObject.activeSelf);
		Assert.Equal(0f, game.timeSpeed);
		Host.Frame();
		// The click lands on the OK button, and releasing it closes the pop-up and resumes the
		// game.
		Host.Mouse(new Vector2(640, 260));
		Host.Run(0.1f);
		Host.Mouse(new Vector2(640, 260), 0, false);
		Host.Run(0.1f);
		Assert.False(popUp.isShowing);
		Assert.Equal(GameManager.GameState.GAMESTATE_RUNNING, game.state);
	}
}
