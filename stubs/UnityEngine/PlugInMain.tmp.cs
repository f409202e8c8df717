// TEMPORARY until issue3 is merged
namespace com.unity3d.player { public class UnityPlayer { public static object currentActivity = new object(); } }
namespace com.quavilor.renlavex
{
	public partial class GSWAndroidPlugIn
	{
		static GSWAndroidPlugIn instance;
		public static GSWAndroidPlugIn getInstance(object activity) { return instance ?? (instance = new GSWAndroidPlugIn()); }
		public bool hasVibrator() { return true; }
		public void vibrate(long ms) { }
		public void stop() { }
		public void shutdown() { LeaveNetwork(); }
		public bool isGroupPlaySupported() { return true; }
	}
}
