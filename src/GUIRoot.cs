/*
 * Keeps one persistent GUI root that shows and hides the splash, pause, settings, quit and pop-up
 * screens, and opens the quit screen on Escape. The quit and pop-up calls run HideAll first, so
 * they replace whatever was on screen. Start sizes the GUI camera and stores pixel offsets that
 * other code adds to screen positions to place objects in that camera's space.
 */
using UnityEngine;
using System.Collections;

public class GUIRoot : MonoBehaviour 
{
	public static GUIRoot instance;
	public GameObject splash;
	public SettingManager menu;
	public GameObject pause;
	public GameObject quit;
	public SimplePopUp popUp;
	public Camera guiView;
	public float guiViewXOffset;
	public float guiViewYOffset;
	public bool quitShowing;
	public bool quitAvaiable = true;
	public bool isSettingsShowing;
	public bool isQuitShowing;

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
		// Destroy takes effect at the end of the frame, so a duplicate being removed can still
		// reach Start, and it stops here.
		if (this != instance) return;

		quitAvaiable = true;
		HideAll();
		ShowSplash();
		
		// Using half the configured height as the orthographic size makes one world unit equal one
		// pixel. At 1280x720 the offsets are -640 and -360, which move a bottom-left pixel origin
		// to the camera's centre.
		guiView.orthographicSize = DisplayManager.instance.heightSetting / 2f;
		guiViewXOffset = -(DisplayManager.instance.widthSetting * .5f);
		guiViewYOffset = -(DisplayManager.instance.heightSetting * .5f);
		
		SoundManager.instance.SetSFXAudio(SoundManager.SFX.FOOT, audio);
		menu.InitSettings();
		Debug.Log("GUIRoot : guiViewXOffset = " + guiViewXOffset + ", guiViewYOffset = " + guiViewYOffset);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (this != instance) return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The quit screen opens only while it is allowed and not already showing.
			if (quitAvaiable && false == quitShowing)
			{
				ShowQuit();
			}
		}
	}
	
	public void HideAll()
	{
		if (null != splash) splash.SetActive(false);
		if (null != pause) pause.SetActive(false);
		HideMenu();
		// HideQuit also clears quitShowing, so Escape can open the quit screen again.
		HideQuit();
		HidePopUp();
	}
	
	public void ShowSplash()
	{
		if (null != splash) splash.SetActive(true);
	}
	
	public void ShowPause()
	{
		if (null != pause) pause.SetActive(true);
	}
	
	public void ShowMenu()
	{
		isSettingsShowing = true;
		if (null != menu) menu.gameObject.SetActive(true);
	}
	
	public void ShowPopUp(string comment)
	{
		HideAll();
		GUILayer guiLayer = guiView.GetComponent<GUILayer>();
		guiLayer.enabled = true;
		ShowPopUp(comment, 0);
	}
	
	public void ShowPopUp(string comment, float timeOut)
	{
		HideAll();
		GUILayer guiLayer = guiView.GetComponent<GUILayer>();
		guiLayer.enabled = true;
		int id = popUp.Show(comment);
		// A timeOut of zero or less leaves the pop-up up until something hides it.
		if (timeOut > 0)
			StartCoroutine(hidePopUp(id, timeOut));
	}
	
	public void ShowOKPopUp(string comment)
	{
		HideAll();
		GUILayer guiLayer = guiView.GetComponent<GUILayer>();
		guiLayer.enabled = true;
		ShowOKPopUp(comment, 0);
	}
	
	public void ShowOKPopUp(string comment, float timeOut)
	{
		HideAll();
		GUILayer guiLayer = guiView.GetComponent<GUILayer>();
		guiLayer.enabled = true;
		int id = popUp.ShowOK(comment);
		if (timeOut > 0)
			StartCoroutine(hidePopUp(id, timeOut));
	}
	
	public void HidePopUp()
	{
		popUp.HideAll();
	}
	
	public void HideMenu()
	{
		isSettingsShowing = false;
		if (null != menu) menu.gameObject.SetActive(false);
	}
	
	public void ShowQuit()
	{
		HideAll();
		if (null != quit) quit.SetActive(true);
		quitShowing = true;
	}
	
	public void HideQuit()
	{
		if (null != quit) quit.SetActive(false);
		quitShowing = false;
	}
	
	IEnumerator hidePopUp(int id, float time)
	{
		// Hides by the id that Show returned, which targets the pop-up this call opened.
		yield return new WaitForSeconds(time);
		popUp.Hide(id);
	}
	
	public AudioSource GetUISFXAudio()
	{
		return audio;
	}
}
