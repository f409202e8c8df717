// Stand-in for the Unity engine: the host side, the stand-in's own members that a host program or a test uses
// to run frames, give input, choose the platform and reset between runs. None of this is Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		/// Builds the scene objects for a level that Application.LoadLevel loads.
		public static Action<int> onLevelLoad;
		/// While true, new GameObjects are prefab assets: no messages, not found; their clones are live.
		public static bool buildingAssets;
		/// Set by Application.Quit.
		public static bool quitRequested;
		/// Addresses given to Application.OpenURL.
		public static List<string> openedURLs = new List<string>();
		/// The file PlayerPrefs reads, and Save and Application.Quit write (null keeps them in memory only).
		public static string prefsPath;
		/// The folder the copies of the game on this machine share to meet over multicast and Group Play (null: this copy alone).
		public static string lanFolder;
		/// Every line the game logged, and the exceptions its scripts threw.
		public static List<string> log = new List<string>();
		public static List<Exception> exceptions = new List<Exception>();
		/// Whether log lines are also printed to the console.
		public static bool echo = true;

		/// Puts the stand-in back to a fresh start: no objects, time zero, the given platform, in play mode.
		public static void Reset(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
		{
			Engine.Reset();
			Network.Reset();
			com.unity3d.player.UnityPlayer.currentActivity = new object();
			Time.time = Time.unscaledTime = Time.levelLoadTime = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Application.platform = platform;
			Application.isPlaying = true;
			Application.loadedLevel = 0;
			Application.dataPath = System.IO.Directory.GetCurrentDirectory();
			Screen.width = 1280;
			Screen.height = 720;
			Input.touchList.Clear();
			Input.held.Clear(); Input.down.Clear(); Input.axes.Clear();
			Input.buttons = new bool[3];
			Input.mousePosition = Vector3.zero;
			PlayerPrefs.Forget();
			onLevelLoad = null;
			buildingAssets = false;
			quitRequested = false;
			openedURLs.Clear();
			log.Clear();
			exceptions.Clear();
		}

		/// Sets the platform and whether the game is playing (false runs only [ExecuteInEditMode] scripts, as the editor does).
		public static void SetPlatform(RuntimePlatform platform, bool isPlaying = true) { Application.platform = platform; Application.isPlaying = isPlaying; }
		/// Sets the screen size.
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		/// Sets the folder Application.dataPath names (the editor tools write their files there).
		public static void SetDataPath(string path) { Application.dataPath = path; }

		/// Builds prefab assets: objects made inside build are templates for Instantiate.
		public static T Asset<T>(Func<T> build)
		{
			buildingAssets = true;
			try { return build(); } finally { buildingAssets = false; }
		}

		/// Runs one frame of dt seconds (1/60 s by default).
		public static void Frame(float dt = 1f / 60f) { Engine.Frame(dt); }
		/// Runs frames for the given game seconds, or until stop is true.
		public static void Run(float seconds, Func<bool> stop = null, float dt = 1f / 60f)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end - 1e-5f && (stop == null || !stop())) Engine.Frame(dt);
		}
		/// Runs frames until the condition holds or the seconds run out; tells whether it held.
		public static bool RunUntil(Func<bool> condition, float seconds, float dt = 1f / 60f)
		{
			Run(seconds, condition, dt);
			return condition();
		}

		/// Gives a touch for this frame: a new finger begins, a known one moves or ends. As Unity simulates the mouse
		/// with touches, the mouse position follows the first finger.
		public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			if (Input.touchList.Count == 0 || Input.touchList[0].fingerId == fingerId) Input.mousePosition = position;
			int i = Input.touchList.FindIndex(t => t.fingerId == fingerId);
			UnityEngine.Touch touch = i >= 0 ? Input.touchList[i] : new UnityEngine.Touch { fingerId = fingerId, position = position, tapCount = 1 };
			touch.deltaPosition = position - touch.position;
			touch.deltaTime = Time.deltaTime > 0 ? Time.deltaTime : 1f / 60f;
			touch.position = position;
			touch.phase = phase;
			if (i >= 0) Input.touchList[i] = touch; else Input.touchList.Add(touch);
		}
		/// Moves the mouse and sets a button held or not.
		public static void Mouse(Vector2 position, int button = 0, bool held = true) { Input.mousePosition = position; Input.buttons[button] = held; }
		/// Presses a key for this frame (down now, held until KeyUp).
		public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
		/// Releases a key.
		public static void KeyUp(KeyCode key) { Input.held.Remove(key); }
		/// Sets an axis for GetAxis.
		public static void Axis(string name, float value) { Input.axes[name] = value; }

		internal static void Write(string kind, object message)
		{
			string line = kind + message;
			log.Add(line);
			if (echo) Console.WriteLine(line);
		}
		internal static void Fail(Exception e)
		{
			exceptions.Add(e);
			Write("Exception: ", e);
		}
	}
}
