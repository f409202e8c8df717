using UnityEngine;

/// <summary>
/// Persistent singleton holding music and effect sources and their volumes; it disables itself
/// because it needs no Update.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	/// <summary>
	/// Slots in sfxAudio. SFXType and BackgroundGameSound take slots 1 to 3, so sfxAudio needs at
	/// least four entries and the four indices must stay distinct.
	/// </summary>
	public static class SFX {
		public const int FOOT = 0;	// UI sound source of GUIRoot
	}

	public AudioSource bgmAudio;		// Background Music Source
	public AudioSource[] sfxAudio;	// Sound Effects Source
	public float masterVolume	= 1.0f;	// Master Volume
	public float sfxVolume		= 1.0f;	// Sound Effects Volume
	public float bgmVolume		= 1.0f;	// Background Music Volume
	/// <summary>
	/// Starts muted, so sources handed in are muted until something clears this flag.
	/// </summary>
	public bool mute			= true;	// Is it mute?

	void Awake() {
		if (instance == null) {	// Let's make this object persistant.
			instance = this;
			DontDestroyOnLoad( gameObject );
		}
		else {
			Destroy( gameObject );	// Or destroy it if it already exists.
		}
		enabled = false;
	}

	public void Mute() {
		mute = true;
		if(bgmAudio) {
			bgmAudio.mute = true;
		}
		int numMax=sfxAudio.Length;
		for(int num=0;num<numMax;num++) {
			if(sfxAudio[ num ]) {
				sfxAudio[ num ].mute = true;
			}
		}
	}

	/// <summary>
	/// Stops the previous music source before replacing it so two tracks cannot keep playing.
	/// </summary>
	public void SetBGMAudio( AudioSource audio ) {
		if(mute) {
			audio.mute = mute;
		}
		audio.loop = true;
		audio.volume = bgmVolume;
		if(bgmAudio && bgmAudio.isPlaying) {
			bgmAudio.Stop();
		}
		bgmAudio = audio;
	}

	/// <summary>
	/// index must be inside the existing sfxAudio array; the array is never resized here.
	/// </summary>
	public void SetSFXAudio( int index, AudioSource audio ) {
		if(mute) {
			audio.mute = mute;
		}
		audio.volume = sfxVolume;
		if(sfxAudio[index] && sfxAudio[index].isPlaying) {
			sfxAudio[index].Stop();
		}
		sfxAudio[index] = audio;
	}

	/// <summary>
	/// Returns true only if the value actually changed.
	/// </summary>
	public bool SetBGMVolume( float volume ) {
		bool retVal = (bgmVolume != volume);
		bgmVolume = volume;
		UpdateBGMVolume();
		return retVal;
	}

	public bool SetSFXVolume( float volume ) {
		bool retVal = (sfxVolume != volume);
		sfxVolume = volume;
		UpdateSFXVolume();
		return retVal;
	}

	public void UpdateBGMVolume() {
		if(bgmAudio) {
			bgmAudio.volume = bgmVolume;
		}
	}

	public void UpdateSFXVolume() {
		int numMax=sfxAudio.Length;
		for(int num=0;num<numMax;num++) {
			if(sfxAudio[ num ]) {
				sfxAudio[ num ].volume = sfxVolume;
			}
		}
	}
}
