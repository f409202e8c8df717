/*
 * Plays background music that survives scene loads; only the first JukeBox is kept, and later
 * copies destroy themselves. Start hands this object's AudioSource to SoundManager and picks the
 * first track from the loaded level. OnLevelWasLoaded picks a track for each later level through
 * PlayBGM. PlayMusic cross-fades with coroutines. FadeOutMusic and FadeInMusic wait on each other
 * through the isFadeOut and isFadeIn flags, and each restores the volume to SoundManager's
 * bgmVolume.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( AudioSource ) )]
public class JukeBox : MonoBehaviour {
	public static JukeBox instance = null;
	public bool playOnStart = true;
	public bool isPlaying;
	public AudioClip currentPlaying;

	private SoundManager	soundeManager;
	private GlobalSoundBank	soundBank;

	private bool isFadeOut;
	private bool isFadeIn;

	/// <summary>
	/// This flag is static, so it outlives instances; once it is set, Start no longer picks an
	/// initial track.
	/// </summary>
	private static bool isFired = false;

	void Awake() {
		if( instance == null ) {
			instance = this;
			DontDestroyOnLoad( gameObject );
		} else {
			// Destroy only takes effect at the end of the frame, so the duplicate is disabled now
			// and its Start also returns early.
			enabled = false;
			Destroy( gameObject );
		}
	}

	// Use this for initialization
	void Start()
	{
		if( instance != this ) {
			return;
		}

		audio.loop = true;
		StartCoroutine( PlayingStateUpdate() );

		soundeManager = SoundManager.instance;

		soundeManager.SetBGMAudio( audio );

		soundBank = GlobalSoundBank.instance;
		Debug.Log( "soundBank = " + soundBank );

		if( !isFired ) {
			isFired = true;
			switch( Application.loadedLevel ) {
				case GlobalDictionary.LobbyLoadLevel:
					PlayMusic( soundBank.soundLobbyBGM, 0.1f );
					break;
				case GlobalDictionary.SinglePlayLoadLevel:
					PlayMusic( soundBank.soundInPlayBGM, 0.1f );
					break;
				default:
					StopMusic( 0.1f );
					break;
			}
		}
	}

	/// <summary>
	/// Refreshes the isPlaying mirror once per second.
	/// </summary>
	IEnumerator PlayingStateUpdate() {
		while( true ) {
			isPlaying = audio.isPlaying;
			yield return new WaitForSeconds( 1.0f );
		}
	}

	/// <summary>
	/// overLapSpeed is doubled into the fade speed. A playing track fades out before the new one
	/// fades in, and a speed of 0 or less switches tracks at once.
	/// </summary>
	public void PlayMusic( AudioClip clip, float overLapSpeed ) {

		if( clip ) {
			if( overLapSpeed > 0.0f ) {
				if( currentPlaying ) {
					StartCoroutine( FadeInAfterFadeOut( overLapSpeed * 2.0f, clip ) );
				} else {
					audio.clip = clip;
					currentPlaying = clip;
					StartCoroutine( FadeInMusic( overLapSpeed * 2.0f ) );
				}
			} else {
				audio.Stop();
				currentPlaying = clip;
				audio.clip = clip;
				audio.Play();
			}
		} else {
			Debug.LogWarning( "PlayMusic : clip is null." );
		}
	}

	public void StopMusic( float fadeOutSpeed ) {

		if( fadeOutSpeed > 0.0f ) {
			StartCoroutine( FadeOutMusic( fadeOutSpeed ) );
		} else {
			currentPlaying = null;
			if( audio.isPlaying ) {
				audio.Stop();
				audio.clip = null;
			}
		}
	}

	IEnumerator FadeInAfterFadeOut( float fadeSpeed, AudioClip audioClip ) {
		float phase = 0.0f;
		Debug.Log( "Fade Out Start" );
		if( audio.isPlaying ) {
			phase = 0.0f;
			while( phase < 1.0f ) {
				yield return new WaitForSeconds( 0.02f );
				// Each step adds 0.1 * fadeSpeed to phase every 0.02 s: a fadeSpeed of 2 takes 5
				// steps, about 0.1 s, and a fadeSpeed of 0.2 takes 50 steps, about 1 s.
				phase += 0.1f * fadeSpeed;
				if( phase > 1.0f ) phase = 1.0f;
				// Lerps from the current volume rather than the starting one, so the volume falls
				// off fastest early; phase 1 reaches the target exactly.
				audio.volume = Mathf.Lerp( audio.volume, 0.0f, phase );
			}
			audio.Stop();
			audio.clip = null;
		}
		currentPlaying = null;
		if( audio.isPlaying ) {
			audio.Stop();
			audio.clip = null;
		}
		Debug.Log( "Fade In Start : " + audioClip );
		audio.volume = 0.0f;
		currentPlaying = audioClip;
		audio.clip = audioClip;
		audio.Play();
		phase = 0.0f;
		while( phase < 1.0f ) {
			yield return new WaitForSeconds( 0.02f );
			phase += 0.1f * fadeSpeed;
			if( phase > 1.0f ) phase = 1.0f;
			audio.volume = Mathf.Lerp( audio.volume, SoundManager.instance.bgmVolume, phase );
		}
		audio.volume = SoundManager.instance.bgmVolume;
	}

	IEnumerator FadeOutMusic( float fadeOutSpeed ) {
		// A fade-out waits until any fade-in has finished.
		while( isFadeIn ) {
			yield return new WaitForSeconds( 0.02f );
		}
		isFadeOut = true;
		yield return null;

		if( audio.isPlaying ) {
			currentPlaying = null;
			float phase = 0.0f;
			while( phase < 1.0f ) {
				yield return new WaitForSeconds( 0.02f );
				phase += 0.1f * fadeOutSpeed;
				if( phase > 1.0f ) phase = 1.0f;
				audio.volume = Mathf.Lerp( audio.volume, 0.0f, phase );
			}
			audio.Stop();
			// A track asked for during the fade keeps its clip for the fade-in waiting on this one.
			if( !currentPlaying ) {
				audio.clip = null;
			}
			// Restores the volume after stopping, so the next Play is not silent.
			audio.volume = SoundManager.instance.bgmVolume;
		}
		isFadeOut = false;
	}

	IEnumerator FadeInMusic( float fadeInSpeed ) {
		// A fade-in waits until any fade-out has finished.
		while( isFadeOut ) {
			yield return new WaitForSeconds( 0.02f );
		}
		isFadeIn = true;
		yield return null;
		if( audio.isPlaying ) {
			audio.Stop();
			audio.clip = null;
		}
		float phase = 0.0f;
		audio.volume = 0.0f;
		// Takes the clip that PlayMusic assigned to the source.
		currentPlaying = audio.clip;
		audio.Play();
		while( phase < 1.0f ) {
			yield return new WaitForSeconds( 0.02f );
			phase += 0.1f * fadeInSpeed;
			if( phase > 1.0f ) phase = 1.0f;
			audio.volume = Mathf.Lerp( audio.volume, SoundManager.instance.bgmVolume, phase );
		}
		audio.volume = SoundManager.instance.bgmVolume;
		isFadeIn = false;
	}

	// special cases
	public void PlayFeverMusic() {
		// Switches instantly, with no fade and without updating currentPlaying.
		audio.Stop();
		audio.clip = soundBank.soundFeverBGM;
		audio.Play();
	}

	public void StopFeverMusic() {
		// Returns to the loaded level's track with a fade.
		PlayBGM( Application.loadedLevel );
	}

	void OnLevelWasLoaded( int level ) {
		// Later scenes are handled here, so setting the flag keeps Start from also picking a
		// track.
		isFired = true;
		PlayBGM( level );
	}

	/// <summary>
	/// Maps each known level to its track with a fade speed of 1.0, faster than Start's 0.1, and
	/// fades out on any other level.
	/// </summary>
	public void PlayBGM( int level ) {
		Debug.Log( "Juke Box : Play BGM : " + level );
		switch( level ) {
			case GlobalDictionary.LobbyLoadLevel:
				Debug.Log( "Juke Box : Play BGM : LobbyLoadLevel" );
				PlayMusic( GlobalSoundBank.instance.soundLobbyBGM, 1.0f );
				break;
			case GlobalDictionary.SinglePlayLoadLevel:
				Debug.Log( "Juke Box : Play BGM : SinglePlayLoadLevel" );
				PlayMusic( GlobalSoundBank.instance.soundInPlayBGM, 1.0f );
				break;
			case GlobalDictionary.MultiPlayLoadLevel:
				Debug.Log( "Juke Box : Play BGM : MultiPlayLoadLevel" );
				PlayMusic( GlobalSoundBank.instance.soundInPlayBGM, 1.0f );
				break;
			case GlobalDictionary.SinglePlayResultLevel:
				Debug.Log( "Juke Box : Play BGM : SinglePlayResultLevel" );
				PlayMusic( GlobalSoundBank.instance.soundResultBGM, 1.0f );
				break;
			case GlobalDictionary.MultiPlayResultLevel:
				Debug.Log( "Juke Box : Play BGM : MultiPlayResultLevel" );
				PlayMusic( GlobalSoundBank.instance.soundResultBGM, 1.0f );
				break;
			default:
				StopMusic( 1.0f );
				break;
		}
	}
}
