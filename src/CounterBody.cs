/*
 * Drives a temporary copy of a player's body that catches an incoming ball and shoots it back at
 * the opponent. Start measures the counter clip once, sampling the pose at the shooting frame to
 * learn where the ball should sit relative to the body, then disables the component. CounterAttack
 * takes over the player's current pose and position and starts a coroutine. The coroutine plays
 * the clip from its start frame while carrying the ball along an arc, calls ShootBack at the
 * shooting time, and destroys the object once the remaining duration has passed.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(AnimationShadow))]
public class CounterBody : MonoBehaviour {
    
    public PlayerInfo player;
    public BallAttack ball;
    public AnimationClip counterClip;
    
    public int startFrame;
    public int shootingFrame;
    public int endFrame;

    public Transform shootingFoot;

    private float startTime;
    private float shootingTime;
    private float endTime;
    private AnimationShadow myShadow;
    public float animationSpeed = 0.85f;
    public float duration;
    public bool isCounterAttacking;

    public string counterAnimationName;
    /// <summary>
    /// Offset from the body to a point one unit ahead of the shooting foot at shootingTime,
    /// measured once in Start.
    /// </summary>
    Vector3 idealBallPositionDelta;
    
	void Awake () {
        isCounterAttacking = false;
    }

    void Start () {
        if (!player) {
            Debug.LogError("CounterBody : player is null ");
        }
        if (!counterClip) {
            Debug.LogError("CounterBody @ " + player + " : counterClip is null");
        }
        if (!shootingFoot) {
            Debug.LogError("CounterBody @ " + player + " : shootingFoot is null");
        }
        
        myShadow = GetComponent<AnimationShadow>();

        counterAnimationName = counterClip.name;
        animation.AddClip(counterClip, counterAnimationName);

        animation.clip = animation[counterAnimationName].clip;

        // Frame numbers become clip seconds by multiplying by the shared frame interval.
        startTime = GlobalDictionary.frameInterval * startFrame;
        shootingTime = GlobalDictionary.frameInterval * shootingFrame;
        
        // An endFrame of 0 means the clip runs to its end, and endFrame is then filled in from the
        // clip length.
        if (endFrame == 0) {
            endFrame = (int)(animation[counterAnimationName].length / GlobalDictionary.frameInterval);
            endTime = animation[counterAnimationName].length;
        } else {
            endTime = GlobalDictionary.frameInterval * endFrame;
        }

        // A shooting time outside [startTime, endTime] is replaced by the midpoint; for example,
        // start 0.2 s and end 1.0 s give 0.6 s.
        if (shootingTime < startTime || shootingTime > endTime) {
            shootingTime = (startTime + endTime) * 0.5f;
        }
        
        // Real time the counter lasts once speed is applied: 0.8 s of clip at speed 0.85 takes
        // about 0.94 s. The shadow and the coroutine's final wait both use it.
        duration = (endTime - startTime) / animationSpeed;
        animation.Play(counterAnimationName);
        // Posing the clip at shootingTime and sampling it moves shootingFoot, so the offset below
        // is taken from the shooting pose. Stop then leaves the clip unplayed until CounterAttack.
        animation[counterAnimationName].time = shootingTime;
        animation.Sample();

        idealBallPositionDelta = shootingFoot.position + transform.forward - transform.position;
        animation.Stop();

        animation[counterAnimationName].speed = animationSpeed;

        if (myShadow) {
            myShadow.duration = duration;
        }

        enabled = false;
	}

    public void CounterAttack(BallAttack ball) {
		
        Debug.Log(gameObject + " : CounterAttack : " + ball);
        // One counter per body; calls made while it runs are ignored.
        if (!isCounterAttacking) {
            isCounterAttacking = true;

            // Copies the player's current clip and its playback time, so the copy starts in the
            // same pose the player is in.
            string animationName = player.animationBody.animation.clip.name;
            if (!animation[animationName]) {
                animation.AddClip(player.animationBody.animation.clip, animationName);
            }

            animation[animationName].time = player.animationBody.animation[player.animationBody.animation.clip.name].time;
            animation.Play(animationName);

            transform.position = player.animationBody.transform.position;
            this.ball = ball;
            if (myShadow) {
                myShadow.StartShadow();
            }

            StartCoroutine(CounterAttackAnimation(ball));
        }
    }

    IEnumerator CounterAttackAnimation(BallAttack ball) {
        yield return null;
        
        // phase grows by speed per second and reaches 1 after shootingTime - startTime seconds,
        // when the clip reaches the shooting frame; for example, 0.4 s gives speed 2.5.
        float speed = 1f / (shootingTime - startTime);
        float phase = 0;
        float runningTime = 0;
        Vector3 idealBallPosition = transform.position + idealBallPositionDelta;
        Vector3 idealBodyPosition = transform.position + transform.forward;

        animation[counterAnimationName].time = startTime;
        animation.CrossFade(counterAnimationName, GlobalDictionary.frameInterval * 6);

        while (phase < 1) {
            runningTime += Time.deltaTime;
            // Clip time follows elapsed real time, one clip second per second, and is sampled by
            // hand each step.
            animation[counterAnimationName].time = startTime + runningTime;
            animation.Sample();

            // Inside a fixed-update step Time.deltaTime is the fixed step, matching the
            // WaitForFixedUpdate yield.
            phase += Time.deltaTime * speed;
            if (phase > 1) {
                phase = 1;
            }

            Vector3 liftedBallPosition = idealBallPosition;
            // Adds an arc of height 1.5 * sin(phase * pi): 0 at the start, 1.5 at phase 0.5 and
            // back to 0 at phase 1.
            liftedBallPosition.y = idealBallPosition.y + (1.5f * Mathf.Sin(phase * Mathf.PI));
            // Lerping from the current position with t = phase eases the motion in; at phase 1 the
            // ball and the body land exactly on their targets.
            ball.transform.position = Vector3.Lerp(ball.transform.position, liftedBallPosition, phase);
            transform.position = Vector3.Lerp(transform.position, idealBodyPosition, phase);

            yield return new WaitForFixedUpdate();
        }

        ShootBack(ball);

        yield return new WaitForFixedUpdate();

        // Holds the object until the full scaled duration has passed, and only then stops and
        // destroys it.
        if (duration > runningTime) {
            float delay = duration - runningTime;
            yield return new WaitForSeconds(delay);
        }

        isCounterAttacking = false;
        animation.Stop();

        Destroy(gameObject);
    }

    private void ShootBack(BallAttack ball) {
        Debug.Log("CounterBody : ShootBack !!! " + ball);
        // The returned ball is faster and stronger by the counter system's factors: speed 10 with
        // acceleration 1.2 leaves at 12, and damage is scaled by extraDamage.
        float speed = ball.speed * player.counterSystem.acceleration;
        ball.Shoot(GameManager.instance.GetTheOther(player).mySpaceShip.transform, speed, ball.damage * player.counterSystem.extraDamage, player, -1, true);

        if (GlobalSoundBank.instance.soundCounter) {
            player.sfxPlayer.PlaySFX(GlobalSoundBank.instance.soundCounter);
        }
    }
}
