using UnityEngine;


[RequireComponent(typeof(GUIText))]
public class DebugManager : MonoBehaviour 
{
	public static DebugManager instance;

	void Awake()
	{
		instance = this;
		// Starts disabled, so Update does not clear the text until something enables it. Logged
		// lines pile up until then.
		enabled = false;
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		guiText.text = string.Empty;
	}
	
	public void Log(string text)
	{
		guiText.text += text;
		guiText.text += "\n";
	}
}
