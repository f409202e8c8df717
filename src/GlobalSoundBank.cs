/*
 * Keeps one persistent set of editor-assigned audio clips that any script can reach through the
 * static instance across scene loads. Awake keeps the first copy, destroys later duplicates, and
 * disables itself since it has no per-frame work.
 */
using UnityEngine;

public class GlobalSoundBank : MonoBehaviour
{
	public static GlobalSoundBank instance;

	public AudioClip soundLobbyBGM;
	public AudioClip soundButton;
	public AudioClip soundScroll;
	public AudioClip soundInPlayBGM;
	public AudioClip soundStart;
	public AudioClip soundCounterInput;
	public AudioClip soundTouchInput;
	public AudioClip soundComboInput;
	public AudioClip soundComboFail;
	public AudioClip soundBallCrash;
	public AudioClip soundBallCreate;
	public AudioClip soundHit;
	public AudioClip soundCounter;
	public AudioClip soundFeverStart;
	public AudioClip soundFeverBGM;
	public AudioClip soundFeverHit;
	public AudioClip soundFeverDefense;
	public AudioClip soundGameOver;
	public AudioClip soundWin;
	public AudioClip soundLose;
	public AudioClip soundResultBGM;
	public AudioClip soundResultCountUp;

	void Awake(){
		if (instance == null) {
			instance = this;			
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);			
		}
		enabled = false;
	}
}
