/*
 * Shows a loading panel with both players' photos and names, taken from GameManager's player
 * types. ShowLoading turns the panel on, fills it and starts its animation after a short frozen
 * hold; HideLoading turns it off. When dontDestroyUntilNetworkGameStart is set, a shown panel
 * survives scene loads. It is destroyed once InPlayManager reports goToNetworkPlay, or when a
 * level other than the two multiplay levels loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TransformSwitch))]
public class LoadingViewControl : MonoBehaviour
{
    public PhotoSlot leftSlot = null;
    public NameTagSlot leftName = null;
    public PhotoSlot rightSlot = null;
    public NameTagSlot rightName = null;

    public Animation loadingPanelAnimaiton = null;

    public float showDuration = 2.0f;				// To make Dramatic effect

    public bool dontDestroyUntilNetworkGameStart = false; 

    private TransformSwitch transformSwitch = null;
    private GameManager gameManager;

    private bool isShowed; 
    
	void Awake()
    {
        if (!leftSlot)
            Debug.LogError("LoadingViewControl : leftSlot is null.");
        if (!leftName)
            Debug.LogError("LoadingViewControl : leftName is null.");

        if (!rightSlot)
            Debug.LogError("LoadingViewControl : rightSlot is null.");
        if (!rightName)
            Debug.LogError("LoadingViewControl : rightName is null.");

        isShowed = false;

        transformSwitch = GetComponent<TransformSwitch>();
    }

	void Start()
	{
        gameManager = GameManager.instance;

        // No Update is defined here; coroutines started later by ShowLoading still run while the
        // component is disabled.
        enabled = false;
    }

	void OnLevelWasLoaded( int level )
	{
		// Destroys only a shown, persisting panel, and keeps it on the multiplay and matching
		// levels.
		if(isShowed && dontDestroyUntilNetworkGameStart && level != GlobalDictionary.MultiPlayLoadLevel && level != GlobalDictionary.MultiPlayMatchingLoadLevel) 
		{
			// This Loading View Authorities to be destroyed
			Destroy( gameObject );
		}
	}

    public void ShowLoading()
    {
        transformSwitch.On();
        
		UpdateInfo();
	
		isShowed = true;

		StartCoroutine( PostLoadingViewStarted(0.15f) );    // 애니메이션 엇박을 처리해주는 지연

		if(dontDestroyUntilNetworkGameStart) 
		{
			DontDestroyOnLoad(gameObject);

			StartCoroutine( DestroyWhenGameReady() );		// 이 오브젝트가 Destroy됬었어야 하는 시점이었다면 Destroy한다.
		}
    }

    public void UpdateInfo()
    {
        leftSlot.ShowPlayerPhoto(gameManager.leftPlayerType);
        leftName.ShowName(gameManager.leftPlayerType);

        rightSlot.ShowPlayerPhoto(gameManager.rightPlayerType);
        rightName.ShowName(gameManager.rightPlayerType);
    }

    public void HideLoading()
    {
        isShowed = false;
        transformSwitch.Off();
    }

    /// <summary>
    /// Plays the clip at speed 0 so the panel holds its first frame for waitTime seconds, then sets
    /// speed 1 so it runs on from there.
    /// </summary>
    IEnumerator PostLoadingViewStarted(float waitTime) 
    {
		if(loadingPanelAnimaiton) 
		{
			// Start Animation
			loadingPanelAnimaiton.Play ();
			loadingPanelAnimaiton[loadingPanelAnimaiton.clip.name].speed= 0.0f;

			// Wait a little bit for Unity3D 4 doesn't show the behind object at first  ;;;; 2013-01-18
			yield return new WaitForSeconds(waitTime);

			// Run Animation
			loadingPanelAnimaiton[loadingPanelAnimaiton.clip.name].speed= 1.0f;
		}
    }
	
	/// <summary>
	/// Polls every fixed update; while there is no InPlayManager it keeps waiting, so the panel
	/// outlives scene loads until network play starts.
	/// </summary>
	IEnumerator DestroyWhenGameReady()
	{
		while(true) 
		{
			if(InPlayManager.instance != null && InPlayManager.instance.goToNetworkPlay) {
				Destroy (gameObject);
				break;
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
}
