/*
 * Registers this object's AudioSource with the sound manager as user or enemy SFX, moves under it,
 * and plays one-shot clips on request.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXPlayer : MonoBehaviour {
	public PlayerInfo		player;
	
	private SoundManager	soundManager;
	private ComboState		state;
	
	void  Start (){
		soundManager			=	SoundManager.instance;

		
		if( player.isLocalUser)	soundManager.SetSFXAudio( SFXType.USER_SFX, audio );
		else									soundManager.SetSFXAudio( SFXType.ENEMY_SFX, audio );
		
		transform.parent		=	soundManager.transform;
	}	
	
	public	void	PlaySFX( AudioClip source ){
		audio.PlayOneShot( source );
	}
}
