/*
 * Keeps one persistent display manager that applies the configured resolution at start and, when
 * screenChangeMonitor is set, checks the screen size each frame.
 */
using UnityEngine;

public class DisplayManager : MonoBehaviour 
{
	public bool neverSleep = true;
	public int widthSetting = 1280;
	public int heightSetting = 720;
	public bool isFullScreen = true;
	public static DisplayManager instance;
	public int width;
	public int height;
	public float aspectRatio;
	public bool screenChanged;
	public bool screenChangeMonitor;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			enabled = false;
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (this != instance) return;

		Screen.SetResolution(widthSetting, heightSetting, isFullScreen);
		if (neverSleep) Screen.sleepTimeout = -1;
		
		width = Screen.width;
		height = Screen.height;
		// The float cast avoids integer division: 1280 by 720 gives 1.777..., not 1.
		aspectRatio = (float)width / height;
		// Update runs only when monitoring was requested.
		enabled = screenChangeMonitor;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float newAspectRatio = (float)Screen.width / Screen.height;
		if (width != Screen.width || height != Screen.height || aspectRatio != newAspectRatio)
		{
			// screenChanged stays set until a caller clears it with UpdateScreen.
			screenChanged = true;
			width = Screen.width;
			height = Screen.height;
			aspectRatio = newAspectRatio;
		}
	}
	
	public void UpdateScreen()
	{
		screenChanged = false;
	}
}
