/*
 * Exposes a native Android plugin, reached through JNI, to the game as one persistent singleton
 * offering vibration, multicast messages and group-play calls. Awake looks up the activity and
 * plugin class, Start obtains the plugin object and probes for a vibrator, and OnDestroy shuts it
 * down. With no plugin object, as off Android, the calls do nothing or return a fallback such as
 * null, -1, "unknown" or false.
 */
using UnityEngine;
using System.Collections;

public class GalaxySoccerWarsAndroidPlugIn : MonoBehaviour
{
	public string userName;
	public string userEmail;
	public string userCountry;

	public static GalaxySoccerWarsAndroidPlugIn instance;

	public bool hasVibrator;
	public bool vibrationSwitch = true;

	public GUIText debugText;

	public bool isAvailable;//true if android and vibrator is available.
	
	AndroidJavaClass unityPlayer;
	AndroidJavaObject currentActivity;
	AndroidJavaObject pluginClass;
	AndroidJavaObject gswPlugIn;//GSW android plugin initialized with current unity activity.
	bool isMulticastStarted;

	void Awake(){
		// Any later copy destroys itself before the JNI setup, so one object owns the plugin.
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		isMulticastStarted = false;
		DontDestroyOnLoad (gameObject);

		if (Application.platform == RuntimePlatform.Android) {
			AndroidJNI.AttachCurrentThread();

			unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			pluginClass = new AndroidJavaClass("com.quavilor.renlavex.GSWAndroidPlugIn");
		}
		
	}

	void Start(){
		// No per-frame work is needed, so Update is switched off; public calls and coroutines
		// still run while disabled.
		enabled = false;

		if (Application.platform == RuntimePlatform.Android) {

			// A null result skips the vibrator probe and makes every later method skip its native
			// call.
			gswPlugIn = pluginClass.CallStatic<AndroidJavaObject> ("getInstance", currentActivity);

			if(gswPlugIn != null){
				hasVibrator = gswPlugIn.Call<bool> ("hasVibrator");
			}

			if (hasVibrator) {
				if (debugText != null)
					debugText.text = "Vibrator: [OK]\n";
			} else {
				if (debugText != null)					
					debugText.text = "Vibrator: [NONE]\n";
			}


			if (hasVibrator) {
				isAvailable = true;
			}
		}
	}
		
	public void Vibrate(long milliSec){
		if(vibrationSwitch)
		if (gswPlugIn != null && hasVibrator) {
			gswPlugIn.Call ("vibrate", milliSec);
		}
	}

	public void Vibrate(long[] pattern, int repeat){
		if(vibrationSwitch)
		if (gswPlugIn != null && hasVibrator && pattern.Length > 0) {
			gswPlugIn.Call ("vibrate", pattern,repeat);
		}
	}
	
	public void StopVibration(){
		if (gswPlugIn != null && hasVibrator) {
			gswPlugIn.Call ("stop");
		}
	}

	public void StartMulticast(string ipAddress, int port){
		if (gswPlugIn != null) {
			gswPlugIn.Call ("startMulticast",ipAddress,port);
			isMulticastStarted = true;
		}
	}

	public void StopMulticast(){
		// The flag turns a repeated stop, or a stop without a start, into a no-op.
		if (gswPlugIn != null && isMulticastStarted) {
			isMulticastStarted = false;
			gswPlugIn.Call ("stopMulticast");
		}
	}

	public void SendMulticast(string msg,int ttl){
		if (gswPlugIn != null) {
			gswPlugIn.Call ("sendMulticast", msg,ttl);
		}
	}

	public string ReceiveMulticast(){
		if (gswPlugIn != null) {
			string msg = gswPlugIn.Call<string> ("receiveMulticast");
			// An empty message becomes null, so callers see null both with no plugin and with
			// nothing received.
			if(msg.Length > 0){
				return msg;
			}					
		}

		return null;
	}

	public string GetRemoteIPAddress(){
		if (gswPlugIn != null) {
			return gswPlugIn.Call<string> ("getRemoteIPAddress");
		}

		return null;
	}

	public void StartGroupPlay(){
		if (gswPlugIn != null) {			
			gswPlugIn.Call ("startGroupPlay");
			StartCoroutine(WaitToGroupPlayReady());
		}
	}

	public bool IsGroupPlaySupported(){

		if (Application.platform == RuntimePlatform.Android) {
			if (gswPlugIn != null) {			
				return gswPlugIn.Call<bool> ("isGroupPlaySupported");
			}else{
				return false;
			}
		} else {
			return true;
		}
	}

	IEnumerator WaitToGroupPlayReady(){
		if (gswPlugIn != null) {		
			float waitTime = 0;
			bool isGroupPlayReady = false;
			// Checks readiness, then waits 0.02 s and adds 0.02 to the counter, so it gives up
			// after about 250 waits; if never ready, runGroupPlay is not called and nothing is
			// logged.
			while(waitTime < 5.0f){
				isGroupPlayReady = gswPlugIn.Call<bool>("isGroupPlayReady"); 
				if(isGroupPlayReady){
					break;
				}
				yield return new WaitForSeconds(0.02f);
				waitTime += 0.02f;
			}

			if(isGroupPlayReady){
				if(gswPlugIn.Call<bool> ("runGroupPlay")){
					Debug.Log("GSW : Group Play is running under Unity.");
				}
				else{
					Debug.LogWarning("GSW : Group Play is NOT running under Unity.");
				}
			}
		}	
	}

	public int GetGroupPlayVersion(){
		if (gswPlugIn != null) {			
			return gswPlugIn.Call<int>("groupPlayVersion"); 
		}
		return -1;
	}
	
	public string GetGroupPlayVersionString(){
		if (gswPlugIn != null) {			
			return gswPlugIn.Call<string>("groupPlayVersionString");
		}
		return "unknown";			
	}

	public bool IsGroupoPlayServer(){
		if (gswPlugIn != null) {			
			return gswPlugIn.Call<bool>("isGroupPlayServer");
		}
		return false;
	}

	public bool IsGroupoPlayConnected(){
		if (gswPlugIn != null) {			
			return gswPlugIn.Call<bool>("isGroupPlayConnected");
		}
		return false;
	}
		
	void OnDestroy()
	{		
		// Only the kept instance shuts the plugin down; a destroyed duplicate never got a plugin
		// object.
		if (gswPlugIn != null && instance == this) {
			gswPlugIn.Call ("shutdown");
		}
	}	
}
