// Stand-in for the Android side of the Unity player: com.unity3d.player.UnityPlayer, as AndroidJavaClass
// reaches it. currentActivity is the running activity that plug-ins are made for; Host.Reset starts a new one.
namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static object currentActivity = new object();
	}
}
