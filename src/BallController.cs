using UnityEngine;

public class BallController : MonoBehaviour
{

    public PlayerInfo player;

    public GameObject animationBall;
    public GameObject physicsBallPrefab;

    public Vector3 velocity;

    public float failBallTimeOut = 1f;
    public bool bumpOutWhenFail = true;
    public AnimationClip defaultIdle;
    public float shootTimeOut = 2f;
    public float ballSpawnTime = 1f;
    public GameObject comboFailEffect;
    public bool isReady;
    /// <summary>
    /// Seconds until the ball is ready again; set to ballSpawnTime when the ball leaves, and the
    /// ball becomes ready only once this drops below zero.
    /// </summary>
    float ballSpawnCool;
    Vector3 previousPosition;
    Vector3 originalPosition;
    private bool isShooting;
    private ComboState associatedState;
    private AnimationState animationState;
    private bool havingOwnAniamtion;

    // Use this for initialization
    void Start()
    {
        velocity = Vector3.zero;
        originalPosition = transform.position;
        previousPosition = animationBall.transform.position;
        ballSpawnCool = 0;
        isReady = false;

        // With defaultIdle, the clip is registered on this object's Animation under the name
        // "defaultIdle"; without it, PlayAniamtion only resets the local position.
        if (defaultIdle)
        {
            havingOwnAniamtion = true;
            animation.AddClip(defaultIdle, "defaultIdle");
        }
        else
        {
            animationState = null;
            havingOwnAniamtion = false;
        }
    }

    void FixedUpdate()
    {
        // For example, a move of 0.1 units in a 0.02 s step gives 5 units per second.
        velocity = (animationBall.transform.position - previousPosition) / Time.fixedDeltaTime;

        previousPosition = animationBall.transform.position;
        if (!isReady)
        {
            if (ballSpawnCool < 0)
            {
                isReady = true;
                PlayAniamtion("defaultIdle", false, player.comboSystem.root);
                if (GlobalSoundBank.instance.soundBallCreate)
                {
                    player.sfxPlayer.PlaySFX(GlobalSoundBank.instance.soundBallCreate);
                }
            }
            else
            {
                // The countdown pauses while the player has no current combo state or that state
                // is a shooting one.
                if (player.comboSystem && player.comboSystem.currentState && (!player.comboSystem.currentState.isShoot))
                {
                    // The spawn effect plays on the first countdown step, while the cooldown still
                    // equals ballSpawnTime exactly; a cooldown zeroed by MakeItReady skips it.
                    if (ballSpawnCool == ballSpawnTime)
                    {
                        if (GlobalEffectBank.instance.effectBallSpawn)
                        {
                            Instantiate(GlobalEffectBank.instance.effectBallSpawn, originalPosition, Quaternion.identity);
                        }
                        
                    }
                    // Inside FixedUpdate, Unity returns the fixed step for Time.deltaTime.
                    ballSpawnCool -= Time.deltaTime;
                }
            }
        }
        else
        {
            if (havingOwnAniamtion)
            {
                if (associatedState != null)
                {
                    // Locks the clip to the combo clock, offset by the state's start time; for
                    // example, currentTime 0.3 with start 1.2 samples the clip at 1.5 s.
                    animationState.time = associatedState.currentTime + associatedState.animationStartTime;
                }
            }
            
        }
    }

    public void MakeItReady()
    {
        // Skips the rest of the cooldown, but readiness still waits for one more allowed countdown
        // step to take the value below zero.
        ballSpawnCool = 0;
    }
    
    public void PlayAniamtion(string name, bool isBlending, ComboState state)
    {
        if (isReady)
        {
            animationBall.SetActive(true);
            transform.position = originalPosition;
            if (havingOwnAniamtion)
            {
                animationState = animation[name];
                animation.clip = animationState.clip;
                if (isBlending)
                {
                    animation.CrossFade(name);
                }
                else
                {
                    animation.Play(name);
                }
                animation.Sample();
            }
            else
            {
                transform.localPosition = Vector3.zero;
            }
            associatedState = state;
        }
    }

    public void StopAniamtion()
    {
        if (isReady)
        {
            animationBall.SetActive(false);
            if (havingOwnAniamtion)
            {
                animation.Stop ();
                animationState = null;
                animation.clip = null;
            }

            associatedState = null;
        }
    }

    public void SetFreeFallMode(bool isRandomBounce)
    {
        if (isReady)
        {
            isReady = false;
            ballSpawnCool = ballSpawnTime;

            //Spawn Ball
            if (bumpOutWhenFail)
            {
                animationBall.SetActive(false);
                GameObject newBall = (GameObject)Instantiate(physicsBallPrefab, animationBall.transform.position, animationBall.transform.rotation);
                newBall.rigidbody.useGravity = true;

                if (!isRandomBounce)
                {
                    newBall.rigidbody.velocity = velocity;
                }
                else
                {
                    // A random bounce adds 2 to 4 units upward and up to 3 units sideways to the
                    // measured velocity, and gives the ball a random spin.
                    newBall.rigidbody.velocity = velocity + Vector3.up * Random.Range(2f, 4f) + Vector3.right * Random.Range(-3f, 3f);

                    newBall.rigidbody.rotation = Random.rotation;
                }

                Destroy(newBall, failBallTimeOut);
                if(comboFailEffect != null) {
					 Instantiate(comboFailEffect, transform.position, Quaternion.identity);
				}
            }
        }
    }

    public GameObject Shoot(Transform target, float ballSpeed, float damage, int comboDepth, bool isCounterable)
    {
        return Shoot(physicsBallPrefab, target, ballSpeed, damage, comboDepth, isCounterable);
    }

    /// <summary>
    /// Fires when the ball is ready, or in any state while the player is in fever; returns the
    /// spawned ball, or null when nothing is fired.
    /// </summary>
    public GameObject Shoot(GameObject ballPrefab, Transform target, float ballSpeed, float damage, int comboDepth, bool isCounterable)
    {
        //Forced to shoot
        if (isReady || player.isFever)
        {
            animationBall.SetActive(false);
            isReady = false;
            ballSpawnCool = ballSpawnTime;

            Vector3 lastPosition = animationBall.transform.position;

            GameObject newBall = (GameObject)Instantiate(ballPrefab, lastPosition, animationBall.transform.rotation);
            BallAttack ballAttack = newBall.GetComponent<BallAttack>();
            ballAttack.Shoot(target, ballSpeed, damage, player, comboDepth, isCounterable);
            return newBall;
        }
        return null;
    }
}
