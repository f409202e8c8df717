/*
 * Holds a player's shield as hit points and mirrors it into the GameManager result energy and the
 * player's energy gauge. Start records the starting shield as the maximum. Each Damage call plays
 * hit feedback, lowers the shield unless this player is in fever, and spawns a hit effect. When
 * the shield reaches 0 the ship is marked exploded and the game ends, as a win or a loss seen from
 * the local player's side.
 */
using UnityEngine;

public class SpaceShip : MonoBehaviour
{
    public PlayerInfo player = null;
    public float shield = 100;
    public GameObject damageEffect = null;
    public float effectTime = 2;

    public bool isExploded = false;

    private float maxShield;

    private InPlayManager inplay;
    private GlobalEffectBank effectBank;
    private GlobalSoundBank soundBank;

    void Awake()
    {
        if (!player)
            Debug.LogError("SpaceShip : player is null ");
    }

    void Start()
    {
        // No per-frame update exists; Damage works while the component is disabled.
        enabled = false;
        isExploded = false;

        maxShield = shield;

        inplay = InPlayManager.instance;
        effectBank = GlobalEffectBank.instance;
        soundBank = GlobalSoundBank.instance;


        if (player.stand == PlayerInfo.PlayerStand.LEFT_SIDE)
            GameManager.instance.leftPlayerResult.energy = (int)shield;
        else
            GameManager.instance.rightPlayerResult.energy = (int)shield;
    }

    public void Damage(float amount, Vector3 position)
    {
        // Once exploded, later hits are ignored, so game over is reported only once.
        if (!inplay.isGamePlaying || isExploded)
            return;

        Debug.Log("Damage " + amount);

        // Shake Camera
        if (player.cameraShake && player.isLocalUser)
            player.cameraShake.ShakeY();


        if (soundBank)
        {
            // The hit sound depends on whether the opponent is in fever.
            if (GameManager.instance.GetTheOther(player).isFever)
                player.sfxPlayer.PlaySFX(soundBank.soundFeverHit);
            else
                player.sfxPlayer.PlaySFX(soundBank.soundHit);
        }

        //Shield Damage
        if (!player.isFever)
            shield -= amount;
        // The clamp keeps the stored and reported energy from going negative.
        if (shield < 0)
            shield = 0;

        if (player.stand == PlayerInfo.PlayerStand.LEFT_SIDE)
            GameManager.instance.leftPlayerResult.energy = (int)shield;
        else
            GameManager.instance.rightPlayerResult.energy = (int)shield;


        // EnergyGuage
        if (player.energyGuage != null)
            player.energyGuage.guage = shield / maxShield;


	// Effects
        if (player.isFever)
        {
            if (effectBank.effectCharacterHitFever)
            {
                GameObject effect = (GameObject)Instantiate(effectBank.effectCharacterHitFever, position, player.transform.rotation);
                Destroy(effect, effectTime);
            }
        }
        else
        {
            if (effectBank.effectBallCharacterHit)
            {
                GameObject effect = (GameObject)Instantiate(effectBank.effectBallCharacterHit, position, player.transform.rotation);
                Destroy(effect, effectTime);
            }
        }

        if (shield <= 0)
        {
            Explode(position);

            // The outcome is told from the local user's side: losing the local ship is YOULOSE,
            // losing the remote one is YOUWIN.
            if (player.isLocalUser)
                InPlayManager.instance.GameOver(InPlayManager.PlayResultState.YOULOSE);
            else
                InPlayManager.instance.GameOver(InPlayManager.PlayResultState.YOUWIN);
        }

    }

    /// <summary>
    /// Explode only sets the flag, and only once.
    /// </summary>
    public void Explode(Vector3 position)
    {
        if (isExploded)
            return;

        isExploded = true;
    }

}
