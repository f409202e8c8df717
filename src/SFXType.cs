using UnityEngine;

/// <summary>
/// Slots in SoundManager.sfxAudio for the effect sources of the local user and the enemy.
/// </summary>
public static class SFXType
{
	public const int USER_SFX = 1;
	public const int ENEMY_SFX = 2;
}
