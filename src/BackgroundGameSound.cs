using UnityEngine;

/// <summary>
/// Slot in SoundManager.sfxAudio for the in-play background effect source.
/// </summary>
public static class BackgroundGameSound
{
	public const int InPlay = 3;
}
