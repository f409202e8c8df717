/*
 * Plays sound once per activation of the ComboState on the same object, as soon as its
 * currentFrame reaches playFrame.
 */
using UnityEngine;

[RequireComponent(typeof(ComboState))]
public class ComboSoundPlay : MonoBehaviour {

    public AudioClip sound;
    public int playFrame;
    private bool isPlayed;

    private ComboState state;

	// Use this for initialization
	void Start () {
        state = GetComponent<ComboState>();
        isPlayed = false;
	}
	
	void LateUpdate () {
        if (state.enabled)
        {
            if (!isPlayed)
            {
                if (state.currentFrame >= playFrame)
                {
                    state.player.sfxPlayer.PlaySFX(sound);
                    isPlayed = true;
                }
            }
        }
        else
        {
            // A disabled state rearms the sound for its next activation.
            isPlayed = false;
        }
	}
}
