/*
 * Moves each fired ball toward its target on every physics step and settles what it hits. Shoot
 * arms a ball: it makes the body kinematic and a trigger, binds it to the opponent's counter
 * system, gives it a side-specific ID on first use and adds it to the static ballBank. FixedUpdate
 * then steers it by game-clock time, tries to register it with that counter system, and asks
 * InPlayManager to destroy it when its lifetime runs out. OnTriggerEnter bounces balls off each
 * other, explodes opposing pairs, or passes damage to a ship's counter system. The static
 * DestroyBall and GetBall look balls up by ID in ballBank, so InitStaticValues must run before the
 * first Shoot.
 */
using UnityEngine; 
using System.Collections.Generic;

public class BallAttack : MonoBehaviour {
    public CounterSystem counterSystem;
    public GameObject explosionEffect;

    /// <summary>
    /// Shared registry of shot balls in the order they got IDs; DestroyBall and GetBall search it
    /// by ballID, and it stays null until InitStaticValues runs.
    /// </summary>
    private static LinkedList<BallAttack> ballBank = null;

    public float damage;
    public int comboDepth;
    public float speed;
    /// <summary>
    /// Applied as a cap on speed in each FixedUpdate step, not when Shoot sets the speed.
    /// </summary>
    public float maxSpeed = 20f;
    public float showingExplosionTime = 2f;

    public Transform target;

    public PlayerInfo ballOwner;

    /// <summary>
    /// Stays -1 until the first Shoot; left-side balls then get odd IDs (1, 3, 5, …) and right-side
    /// balls even IDs (0, 2, 4, …), so the two sides never share an ID.
    /// </summary>
    public int ballID;
    /// <summary>
    /// Seconds of flight left; counted down in FixedUpdate and reset to 5 by Shoot.
    /// </summary>
    float lifeTime = 5.0f;
    Vector3 velocity;
    Vector3 direction;

    GlobalEffectBank effectBank;
    GlobalSoundBank soundBank;

    /// <summary>
    /// Game-clock reading from the previous step, so movement follows GameManager.time rather than
    /// Unity's frame time.
    /// </summary>
    float previousGameTime;

    /// <summary>
    /// Per-side counters that feed ballID; InitStaticValues resets both to zero.
    /// </summary>
    private static int ballIDSeedLeft;
    private static int ballIDSeedRight;

    public bool isCounterable;
    /// <summary>
    /// Set once counterSystem holds this ball, which stops FixedUpdate from trying to register it
    /// again.
    /// </summary>
    private bool counterRegistered;

    /// <summary>
    /// Resets the ID counters and creates or empties ballBank; ballBank starts null, so this must
    /// run before any Shoot or DestroyBall.
    /// </summary>
    public static void InitStaticValues()
    {
        ballIDSeedLeft = 0;
        ballIDSeedRight = 0;
        if (ballBank == null)
        {
            ballBank = new LinkedList<BallAttack>();
        }
        else
        {
            ballBank.Clear();
        }
    }

	// Use this for initialization
	void Awake () {
	    lifeTime = 5.0f;
	    // An ID of -1 marks a ball that has not been shot yet, so Shoot knows to assign one and
	    // add it to ballBank.
	    ballID = -1;
	    previousGameTime = -1f;
        counterRegistered = false;
	}

    void Start()
    {
        effectBank = GlobalEffectBank.instance;
        soundBank = GlobalSoundBank.instance;
    }

    void OnEnable()
    {
        // Restarts the step timer at the current game time, so the first step after enabling does
        // not move the ball across a stale gap.
        previousGameTime = GameManager.time;
    }

    void FixedUpdate()
    {
        // Returns before previousGameTime is updated, so the first running step afterwards
        // measures from the last running step.
        if (!GameManager.instance.IsRunning()) return;
        // Only balls that Shoot made kinematic are moved here; other bodies just get their time
        // stamp refreshed.
        if (rigidbody.isKinematic)
        {
            // Elapsed game time since the last step; for example, 0.02 s at speed 20 moves the
            // ball 0.4 units.
            float timeToDeal = GameManager.time - previousGameTime;

            // Recomputed every step so the ball homes on a moving target; other balls read this
            // direction in OnTriggerEnter.
            direction = target.position - transform.position;
            direction.Normalize();
            
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
            velocity = direction * speed;

            transform.position += velocity * timeToDeal;

            // If counterSystem already holds this ball it is marked registered; otherwise, when
            // counterSystem holds no ball, this ball tries to become the active one, and a failed
            // try is repeated on the next step.
            if (!counterRegistered)
            {
                if (counterSystem)
                {
                    if (counterSystem.CheckBall(this))
                    {
                        counterRegistered = true;
                        Debug.Log(ballID + " : CounterRegistered = " + counterRegistered);
                    }
                    else if (!counterSystem.HavingBall())
                    {
                        counterRegistered = counterSystem.ActivateCounter(this);
                        Debug.Log(ballID + " : CounterRegistered = " + counterRegistered);
                    }
                }
            }

            // Setting lifeTime to 100 after the destroy request stops the request from repeating
            // on the steps before the object is gone.
            if (lifeTime < 0.0f)
            {
                InPlayManager.instance.DestroyBall(ballID);
                lifeTime = 100f;
            }
            else
            {
                // The countdown uses the fixed physics step, while movement uses the game clock.
                lifeTime -= Time.fixedDeltaTime;
            }
        }
        previousGameTime = GameManager.time;
    }

    void OnTriggerEnter(Collider targetCollider)
    {
        if (targetCollider.CompareTag("Ball"))
        {
            BallAttack targetBall = targetCollider.gameObject.GetComponent<BallAttack>();

            // A non-negative dot product means the two balls travel roughly the same way, so they
            // bounce apart; opposite-facing balls of different owners destroy each other, once: the
            // trigger also reaches the other ball, which is disabled by then.
            float directionDot = Vector3.Dot(targetBall.direction, direction);

            if (directionDot >= 0)
            { //Bump Out
                // Each velocity is mirrored across the plane between the two centres: v minus
                // twice its part along the normal. For example, v = (1,0,0) and n = (-1,0,0) give
                // (-1,0,0).
                Vector3 center = (transform.position + targetBall.transform.position) * 0.5f;
                Vector3 normalDirection = transform.position - center;
                normalDirection.Normalize();
                
                float collisionProjection = -Vector3.Dot(velocity, normalDirection) * 2.0f;
                velocity += collisionProjection * normalDirection;
                
                collisionProjection = Vector3.Dot(targetBall.velocity, normalDirection) * 2.0f;
                targetBall.velocity += collisionProjection * -normalDirection;
            }
            else if (targetBall.ballOwner != ballOwner && enabled)
            {
                //Explode both
                if (GameManager.instance.isNetworkPlay)
                {
                    // In network play both balls explode locally, and both IDs are also sent
                    // through InPlayManager.
                    targetBall.Explode();
                    Explode();

                    InPlayManager.instance.ExplodeBallThroughNetwork(targetBall.ballID);
                    InPlayManager.instance.ExplodeBallThroughNetwork(ballID);
                }
                else
                {
                    targetBall.Explode();
                    Explode();
                }

                // The crash effect appears at this ball's position; the sound plays through the
                // local user's player.
                if (effectBank.effectBallCrash)
                {
                    Instantiate(effectBank.effectBallCrash, transform.position, transform.rotation);
                }
                if (soundBank.soundBallCrash)
                {
                    GameManager.instance.localUser.sfxPlayer.PlaySFX(soundBank.soundBallCrash);
                }
            }

        }
        else if (targetCollider.tag.Equals("SpaceShip"))
        {
            //Damage
            SpaceShip spaceShip = targetCollider.gameObject.GetComponent<SpaceShip>();
            // Only the other player's ship takes damage; in network play it is applied only where
            // that player is local.
            if (spaceShip.player != ballOwner)
            {
                PlayerInfo player = spaceShip.player;
                if (GameManager.instance.isNetworkPlay)
                {
                    if (player.isLocal)
                    {
                        player.counterSystem.Damage(damage, ballID);
                    }
                }
                else
                {
                    player.counterSystem.Damage(damage, ballID);
                }
            }
        }
    }

    /// <summary>
    /// Releases the ball from both counter systems and disables it, which stops FixedUpdate and
    /// makes the opposing-ball branch of OnTriggerEnter skip it. It is then destroyed after 0.5 s;
    /// a ball with an ID goes through DestroyBall, which also clears ballBank and the trapped
    /// lists.
    /// </summary>
    public void Explode()
    {
        GameManager.instance.leftPlayer.counterSystem.DeactiveCounter(this);
        GameManager.instance.rightPlayer.counterSystem.DeactiveCounter(this);

        enabled = false;

        if(ballID != -1) {
            Debug.Log("DestroyBall : Reason : Explosion");
            DestroyBall(ballID, 0.5f);
        }
        else
        {
            Destroy(gameObject, 0.5f);
        }
    }

    /// <summary>
    /// Arms this ball for flight toward target, owned by owner, and bound to the counter system of
    /// the other player. The ID is assigned only on the first call, so a ball shot again keeps its
    /// ID and is not added to ballBank twice. Both counters release the ball before the opponent's
    /// counter tries to activate it.
    /// </summary>
    public void Shoot(Transform target, float speed, float damage, PlayerInfo owner, int depth, bool isCounterable)
    {
        this.target = target;
        this.speed = speed;
        enabled = true;
        this.damage = damage;

        enabled = true;
        rigidbody.isKinematic = true;
        collider.isTrigger = true;
        
        comboDepth = depth;

        PlayerInfo theOther = GameManager.instance.GetTheOther(owner);
        counterSystem = theOther.counterSystem;

        this.isCounterable = isCounterable;

        
        if(ballID == -1) {
            if (owner.stand == PlayerInfo.PlayerStand.LEFT_SIDE)
            {
                ballID = 1 + ballIDSeedLeft * 2;
                ballIDSeedLeft++;
            }
            else
            {
                ballID = 0 + ballIDSeedRight * 2;
                ballIDSeedRight++;
            }
            ballBank.AddLast(this);
        }

        SetOwner(owner);
        lifeTime = 5.0f;

        GameManager.instance.leftPlayer.counterSystem.DeactiveCounter(this);
        GameManager.instance.rightPlayer.counterSystem.DeactiveCounter(this);

        counterRegistered = counterSystem.ActivateCounter(this);
    }

    /// <summary>
    /// Reuses the ball's current comboDepth.
    /// </summary>
    public void Shoot(Transform target, float speed, float damage, PlayerInfo owner, bool isCounterable)
    {
        Shoot(target, speed, damage, owner, comboDepth, isCounterable);
    }

    /// <summary>
    /// Checks at most ballBank.Count nodes, removes the first ball whose ID matches and destroys it
    /// at once; nothing happens if none matches. Unlike the timed overload, it does not touch
    /// counters or trapped lists.
    /// </summary>
    public static void DestroyBall(int ballID)
    {
        Debug.Log("DestroyBall : " + ballID);
        int ballCount = ballBank.Count;
        LinkedListNode<BallAttack> node = ballBank.First;
        if (ballCount > 0)
        {
            for (int i = 0; i < ballCount; i++)
            {
                BallAttack ball = node.Value;
                if (ball != null && ball.ballID == ballID)
                {
                    Debug.Log("BallAttack : DestroyBall : id = " + ballID + ", " + ball.gameObject);
                    ballBank.Remove(node);
                    Destroy(ball.gameObject);
                    return;   
                }
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Like the untimed overload, but it also releases the ball from both counters and both trapped
    /// lists, and it destroys the object after time seconds.
    /// </summary>
    public static void DestroyBall(int ballID, float time)
    {
        Debug.Log("DestroyBall : " + ballID);
        int ballCount = ballBank.Count;
        LinkedListNode<BallAttack> node = ballBank.First;
        if (ballCount > 0)
        {
            for (int i = 0; i < ballCount; i++)
            {
                BallAttack ball = node.Value;

                if (ball != null && ball.ballID == ballID)
                {
                    // Only the matching ball is released from both counters; balls still in flight
                    // keep theirs.
                    GameManager.instance.leftPlayer.counterSystem.DeactiveCounter(ball);
                    GameManager.instance.rightPlayer.counterSystem.DeactiveCounter(ball);

                    Debug.Log("BallAttack : DestroyBall : id = " + ballID + ", " + ball.gameObject);
                    ballBank.Remove(node);
                    if (GameManager.instance.leftPlayer)
                    {
                        GameManager.instance.leftPlayer.counterSystem.RemoveBallFromTrappedList(ballID);
                    }
                    if (GameManager.instance.rightPlayer)
                    {
                        GameManager.instance.rightPlayer.counterSystem.RemoveBallFromTrappedList(ballID);
                    }
                    Destroy(ball.gameObject, time);
                    return;
                }
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Passing null releases the ball from both counter systems before the owner is cleared.
    /// </summary>
    public void SetOwner(PlayerInfo newOwner)
    {
        if (newOwner == null)
        {
            GameManager.instance.leftPlayer.counterSystem.DeactiveCounter(this);
            GameManager.instance.rightPlayer.counterSystem.DeactiveCounter(this);
        }
        ballOwner = newOwner;
    }

    /// <summary>
    /// Linear search of ballBank by ID; logs a warning and returns null when no ball matches.
    /// </summary>
    public static BallAttack GetBall(int id)
    {
        LinkedListNode<BallAttack> node = ballBank.First;
        while (node != null)
        {
            BallAttack ball = node.Value;
            if (ball.ballID == id)
            {
                return ball;
            }
            node = node.Next;
        }
        Debug.LogWarning("BallAttack : GetBall : failed to find the ball with id = " + id);
        return null;
    }
}
