using UnityEngine;

/// <summary>
/// The host's part: sets the engine stand-in up, builds the first scene, and runs frames until the
/// title's time runs out and the game asks for the lobby.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Host.Reset(RuntimePlatform.LinuxPlayer);
		Host.prefsPath = "example.prefs";
		FirstScene.Build();
		Host.onLevelLoad = level => Debug.Log("Host : scene " + level + " loaded");
		bool lobby = Host.RunUntil(() => Application.loadedLevel == GlobalDictionary.LobbyLoadLevel, 10f);
		Debug.Log("Host : after " + Time.time.ToString("F2") + " s the loaded level is " + Application.loadedLevel + ", game state " + GameManager.instance.state);
		return lobby && Host.exceptions.Count == 0 ? 0 : 1;
	}
}
