// Stand-in for the Android plug-in's native side and the device it runs on: the Java class
// com.quavilor.renlavex.GSWAndroidPlugIn as the game reaches it through AndroidJavaClass, one plug-in for
// each activity, with a vibrator that records what it was told.
using System.Collections.Generic;

namespace com.quavilor.renlavex
{
	public class GSWAndroidPlugIn
	{
		static GSWAndroidPlugIn instance;
		readonly object activity;

		/// What the vibrator was told, in order: "vibrate 50", "vibrate [100,20] -1", "stop".
		public readonly List<string> vibrator = new List<string>();
		public bool isShutdown;

		GSWAndroidPlugIn(object activity) { this.activity = activity; }

		public static GSWAndroidPlugIn getInstance(object activity)
		{
			if (instance == null || instance.activity != activity) instance = new GSWAndroidPlugIn(activity);
			return instance;
		}

		public bool hasVibrator() { return true; }
		public void vibrate(long milliseconds) { vibrator.Add("vibrate " + milliseconds); }
		public void vibrate(long[] pattern, int repeat) { vibrator.Add("vibrate [" + string.Join(",", pattern) + "] " + repeat); }
		public void stop() { vibrator.Add("stop"); }
		public void shutdown() { isShutdown = true; }

		/// Group play: whether the device supports it answers what the host or a test set (false unless set).
		public bool groupPlaySupported;
		public bool isGroupPlaySupported() { return groupPlaySupported; }
	}
}
