/*
 * Handles one player's chance to catch an incoming enemy ball and either send it back or block it.
 * ActivateCounter binds a single ball, shows the counter or defense button and enables
 * FixedUpdate. FixedUpdate waits for the ball to cross a shell around the ship, then traps it on a
 * button press or, for computer players, on a random roll. TrapTheBall keeps a counterable ball's
 * id or destroys a blocked ball. When a ball reaches the player, Damage counters a trapped ball or
 * applies damage. Online, the local peer decides and RPCs repeat the result elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CounterSystem : MonoBehaviour {
    public PlayerInfo player;
    public HUIButton counterButton;
    public HUIButton defenseButton;

    public bool debugAlwaysCounter;
    public float counterRadius = 2;
    /// <summary>
    /// Half-width of the catch shell around counterRadius: with radius 2 and thickness 0.5, the
    /// ball is catchable between 1.5 and 2.5 units from the ship.
    /// </summary>
    public float counterAbleThickness = 0.5f;
    public float acceleration = 1.2f;
    public float extraDamage = 1.1f;
    public Camera counterCameraView;
    public float cameraWorkSpeed = 2;
    public float waitTime = 4;

    public bool buttonPressed;

    /// <summary>
    /// The one ball currently offered to this player; null when nothing is pending.
    /// </summary>
    BallAttack ball;
    GameManager gameManager;
    /// <summary>
    /// Ids of balls trapped for a counter and not yet shot back; TrapTheBall keeps each id in it at
    /// most once.
    /// </summary>
    LinkedList<int> trappedBallList;
    PlayerInfo enemy;
    /// <summary>
    /// Incremented on each shield break, so only the latest ReactiveShield timer restores the
    /// shield.
    /// </summary>
    int reactiveID;
    /// <summary>
    /// True while the bound ball is not counterable; the defense button is then used instead of the
    /// counter button.
    /// </summary>
    bool isFeverball;

    void Awake() {
        if (!player) {
            Debug.LogError("CounterSystem : player is null ");
        }
        if (!counterCameraView) {
            Debug.LogError("CounterSystem @ " + player + " : counterCameraView is null");
        }

        reactiveID = 0;
        trappedBallList = new LinkedList<int>();
        isFeverball = false;
    }

    void Start () {
        gameManager = GameManager.instance;

        if (counterButton != null) {
            counterButton.Deactivate();
        }

        if (defenseButton != null) {
            defenseButton.Deactivate();
            defenseButton.gameObject.SetActive(false);
        }

        buttonPressed = false;
        // Stays off until ActivateCounter binds a ball, so FixedUpdate does no work between balls.
        enabled = false;

        if (!enemy) {
            enemy = GameManager.instance.GetTheOther(player);
        }
    }
	
	void FixedUpdate () {
        if (ball == null || ball.ballOwner == null) {
            return;
        }

        // A ball this player owns, such as one it is shooting back, is never caught.
        if (ball.ballOwner == player) {
            return;
        }

        if (!enemy) {
            enemy = GameManager.instance.GetTheOther(player);
        }

        var distance = Vector3.Distance(ball.transform.position, player.mySpaceShip.transform.position);
        // Measures distance from the shell surface rather than from the ship, so a ball that is
        // too near and one that is too far both fail the thickness test.
        var distanceFromRadar = Mathf.Abs(distance - counterRadius);

        // Offline every instance decides; online only the local player's instance decides, and it
        // informs the others by RPC.
        if (!gameManager.isNetworkPlay || (gameManager.isNetworkPlay && player.isLocal)) {
            // Human control unless auto combo mode is on; every other case falls to the random
            // roll below.
            if (player.isUser && !player.autoComboMode) {

                // Online only the local user's own buttons are read; otherwise buttonPressed keeps
                // its last value.
                if (gameManager.isNetworkPlay) {
                    if (player.isLocalUser) {
                        if (isFeverball) {
                            buttonPressed = defenseButton.IsPressed();
                        } else {
                            buttonPressed = counterButton.IsPressed();
                        }
                    }
                } else {
                    if (isFeverball) {
                        buttonPressed = defenseButton.IsPressed();
                    } else {
                        buttonPressed = counterButton.IsPressed();
                    }
                }

                if (distanceFromRadar < counterAbleThickness) {
                    // The user may press at any step while the ball is in the shell. After a trap,
                    // DeactiveCounter clears ball and disables this component.
                    if (debugAlwaysCounter || buttonPressed) {

                        if (gameManager.isNetworkPlay) {
                            if (player.isLocal) {
                                // Peers receive the same ball id, which TrapTheBall resolves
                                // through BallAttack.GetBall on each side.
                                player.networkView.RPC("TrapTheBall", RPCMode.Others, ball.ballID);
                                TrapTheBall(ball.ballID);
                            }
                        } else {
                            TrapTheBall(ball.ballID);
                        }
                    }
                }
            } else {
                if (distanceFromRadar < counterAbleThickness) {
                    // Chance of a computer catch in percent. It is 10 for the first 30 s. Up to 60
                    // s it is 50, or 20 for combos of depth 5 or more. After that it is 70, or 20
                    // at depth 7 or more. Seconds below 0 keep 10.
                    int currentSeconds = (int)InPlayManager.instance.playingTime;
                    int currentPoropability = 10;
                    if (currentSeconds >= 0 & currentSeconds <= 30) {
                        currentPoropability = 10;
                    }
                    if (currentSeconds >= 31 & currentSeconds <= 60) {
                        if (ball.comboDepth < 5) {
                            currentPoropability = 50;
                        } else {
                            currentPoropability = 20;
                        }
                    }
                    if (currentSeconds >= 61) {
                        if (ball.comboDepth < 7) {
                            currentPoropability = 70;
                        } else {
                            currentPoropability = 20;
                        }
                    }
                    // Random.Range with ints excludes 100 and returns 0 to 99, so the test passes
                    // in exactly currentPoropability cases out of 100.
                    int randomNumber = Random.Range(0, 100);

                    if (debugAlwaysCounter || randomNumber < currentPoropability) {
                        // As for the user's catch, the other peers are told first.
                        if (gameManager.isNetworkPlay) {
                            player.networkView.RPC("TrapTheBall", RPCMode.Others, ball.ballID);
                        }
                        TrapTheBall(ball.ballID);
                    }

                    // One roll per ball: the component stops after the first step inside the
                    // shell, whether or not the catch succeeded.
                    enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns false while a game exists but is not playing, while a ball is already bound, or when
    /// none is given; only a true result enables FixedUpdate.
    /// </summary>
    public bool ActivateCounter(BallAttack ball) {
        if (InPlayManager.instance && !InPlayManager.instance.isGamePlaying) {
            return false;
        }

        if (!enemy) {
            enemy = GameManager.instance.GetTheOther(player);
        }
        if (this.ball == null && ball != null) {
            ball.counterSystem = this;
            if (ball.isCounterable) {
                isFeverball = false;
            } else {
                isFeverball = true;
            }

            this.ball = ball;
            if (isFeverball) {
                if (defenseButton != null) {
                    defenseButton.gameObject.SetActive(true);
                    defenseButton.Activate();
                }
            } else {
                if (counterButton != null) {
                    counterButton.Activate();
                }
            }

            enabled = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Drops the bound ball unconditionally and hides whichever button isFeverball marks as
    /// showing, so isFeverball is reset only after the buttons are handled.
    /// </summary>
    public void DeactiveCounter() {
        ball = null;
        if (isFeverball) {
            if (defenseButton != null) {
                defenseButton.Deactivate();
                defenseButton.gameObject.SetActive(false);
            }
        } else {
            if (counterButton != null) {
                counterButton.Deactivate();
            }
        }
        isFeverball = false;
        enabled = false;
    }

    /// <summary>
    /// Performs the same release, but only when the given ball is the one bound, so a stale ball
    /// cannot cancel a newer offer.
    /// </summary>
    public void DeactiveCounter(BallAttack ball) {
        if (this.ball == ball) {
            this.ball = null;
            if (isFeverball) {
                if (defenseButton != null) {
                    defenseButton.Deactivate();
                    defenseButton.gameObject.SetActive(false);
                }
            } else {
                if (counterButton != null) {
                    counterButton.Deactivate();
                }
            }
            isFeverball = false;
            enabled = false;
        }
    }

    public bool HavingBall() {
        return (ball != null);
    }

    public bool CheckBall(BallAttack ball) {
        return (this.ball == ball);
    }

    /// <summary>
    /// Applies a catch by id so it can run on every peer; it does nothing outside play or for an id
    /// already trapped.
    /// </summary>
    public void TrapTheBall(int ballID) {
        if (InPlayManager.instance && !InPlayManager.instance.isGamePlaying) {
            return;
        }

        if (IsTrapped(ballID)) {
            return;
        }

        BallAttack trappedBall = BallAttack.GetBall(ballID);
        // A counterable ball is kept in trappedBallList and freed from its owner, and it is shot
        // back when it reaches the player through Damage.
        if (trappedBall.isCounterable) {
            trappedBallList.AddLast(ballID);
            DeactiveCounter(trappedBall);
            trappedBall.SetOwner(null);
            player.CounterCountUp();

            if (gameManager.isNetworkPlay) {
                if (player.isLocal) {
                    // AllBuffered runs FeverUp on every peer including this one, and on peers that
                    // join later, so only the local peer sends it.
                    player.networkView.RPC("FeverUp", RPCMode.AllBuffered, GlobalDictionary.FEVER_COUNT_ATTACK);
                }
            } else {
                player.FeverUp(GlobalDictionary.FEVER_COUNT_ATTACK);
            }

            PlayCounterCameraWork();
        } else {
            // A ball that cannot be countered means a successful defense. The ball is destroyed
            // here, and shield effects spawn at the shield or, without one, one unit ahead of and
            // above the player.
            DeactiveCounter(trappedBall);
            player.CounterCountUp();

            Debug.Log("DestroyBall : Reason : Defensed");
            InPlayManager.instance.DestroyBall(ballID);

            if (GlobalEffectBank.instance.effectCharacterDefense) {
                Instantiate(GlobalEffectBank.instance.effectCharacterDefense, trappedBall.transform.position, Quaternion.identity);
            }

            if (player.characterType == GlobalDictionary.CharacterType.ALIEN) {
                if (GlobalEffectBank.instance.effectAlienShieldHit) {
                    if (player.galaxyShield) {
                        Instantiate(GlobalEffectBank.instance.effectAlienShieldHit, player.galaxyShield.transform.position, player.transform.rotation);
                    } else {
                        Instantiate(GlobalEffectBank.instance.effectAlienShieldHit, player.transform.position + player.transform.forward * 1f + player.transform.up * 1f, player.transform.rotation);
                    }
                }
            } else {
                if (GlobalEffectBank.instance.effectGalaxyShieldHit) {
                    if (player.galaxyShield) {
                        Instantiate(GlobalEffectBank.instance.effectGalaxyShieldHit, player.galaxyShield.transform.position, player.transform.rotation);
                    } else {
                        Instantiate(GlobalEffectBank.instance.effectGalaxyShieldHit, player.transform.position + player.transform.forward * 1f + player.transform.up * 1f, player.transform.rotation);
                    }
                }
            }

            if (player.isFeverDefense && player.feverDefenseSuccess) {
                player.comboSystem.currentState.ChangeStateTo(player.feverDefenseSuccess);
            }
        }
    }

    /// <summary>
    /// Runs on every peer for a trapped ball and returns early if the id no longer resolves. It
    /// disables the ball's own component, gives the ball to this player and hands it to a new
    /// counter body, which carries it and shoots it again.
    /// </summary>
    public void CounterShoot(int ballID) {
        if (InPlayManager.instance && !InPlayManager.instance.isGamePlaying) {
            return;
        }

        BallAttack counteredBall = BallAttack.GetBall(ballID);
        if (counteredBall == null) {
            return;
        }

        if (counteredBall.isCounterable) {
            counteredBall.enabled = false;
            counteredBall.SetOwner(player);

            GameObject counterBody = player.CreateCounterBody();
            CounterBody counterBodyComponent = counterBody.GetComponent<CounterBody>();

            counterBodyComponent.CounterAttack(counteredBall);

            if (GlobalEffectBank.instance.effectBallCounter) {
                Instantiate(GlobalEffectBank.instance.effectBallCounter, counteredBall.transform.position, Quaternion.identity);
            }

            PlayCounterCameraWork();
        }
    }

    /// <summary>
    /// Handles a ball reaching this player. A trapped ball is removed from the list and countered
    /// instead of doing damage; online the CounterShoot RPC goes to all peers, this one included.
    /// </summary>
    public void Damage(float amount, int ballID) {
        if (RemoveBallFromTrappedList(ballID)) {
            if (gameManager.isNetworkPlay) {
                player.networkView.RPC("CounterShoot", RPCMode.All, ballID);
            } else {
                CounterShoot(ballID);
            }
        } else {
            // Otherwise the hit is resolved: the offer is cleared, a failed fever defense breaks
            // the shield, and damage applies unless this player owns the ball.
            BallAttack hitBall = BallAttack.GetBall(ballID);
            if (!hitBall) {
                Debug.LogWarning(player + " :: CounterSystem : Failed to find a ball with id = " + ballID);
            } else {
                DeactiveCounter(hitBall);

                if (player.isFeverDefense && !hitBall.isCounterable) {
                    if (player.feverDefenseFail) {
                        player.comboSystem.currentState.ChangeStateTo(player.feverDefenseFail);
                    }

                    if (player.galaxyShield) {
                        if (player.characterType == GlobalDictionary.CharacterType.ALIEN) {
                            if (GlobalEffectBank.instance.effectAlienShieldFail) {
                                Instantiate(GlobalEffectBank.instance.effectAlienShieldFail, player.galaxyShield.transform.position, player.galaxyShield.transform.rotation);
                            }
                        } else if (GlobalEffectBank.instance.effectGalaxyShieldFail) {
                            Instantiate(GlobalEffectBank.instance.effectGalaxyShieldFail, player.galaxyShield.transform.position, player.galaxyShield.transform.rotation);
                        }
                        player.galaxyShield.SetActive(false);
                        // The shield returns after 1 s unless another break happens first; the
                        // incremented id marks this break as the latest.
                        StartCoroutine(ReactiveShield(1, ++reactiveID));
                    }

                }

                // A ball owned by this player does no harm here and is not destroyed.
                if (hitBall.ballOwner != player) {
                    if (gameManager.isNetworkPlay) {
                        player.networkView.RPC("Damage", RPCMode.All, amount, hitBall.transform.position);
                    } else {
                        player.Damage(amount, hitBall.transform.position);
                    }
                    Debug.Log("DestroyBall : Reason : Damaged");
                    InPlayManager.instance.DestroyBall(ballID);
                }
            }
        }
    }

    /// <summary>
    /// Example: breaks at 0 s and 0.5 s get ids 1 and 2. At 1 s the first timer sees id 2 and does
    /// nothing; at 1.5 s the second restores the shield, provided play and fever defense are still
    /// on.
    /// </summary>
    IEnumerator ReactiveShield(float waitTime, int reactiveID) {
        yield return new WaitForSeconds(waitTime);

        if (InPlayManager.instance.isGamePlaying) {
            if (player.isFeverDefense) {
                if (this.reactiveID == reactiveID) {
                    player.galaxyShield.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Scans the list linearly; it holds only balls that are trapped and not yet countered.
    /// </summary>
    bool IsTrapped(int ballID) {
        for (LinkedListNode<int> node = trappedBallList.First; node != null; node = node.Next) {
            var current = node.Value;
            if (ballID == current) {
                return true;
            }
        }

        return false;
    }

    public bool RemoveBallFromTrappedList(int ballID) {
        bool result = false;

        // LinkedList.Remove detaches the node, whose Next is then null, so the loop ends at the
        // first match; ids stay unique because TrapTheBall checks IsTrapped.
        for (LinkedListNode<int> node = trappedBallList.First; node != null; node = node.Next) {
            var current = node.Value;
            if (ballID == current) {
                Debug.Log("BallAttack : Remove from Counter Ball List : " + ballID);
                trappedBallList.Remove(node);
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Switches both players' cameras to this player's counter view, and the split screen shows the
    /// local player's side. Each call passes this player, and ReleaseCameraView unlocks with the
    /// same player.
    /// </summary>
    void PlayCounterCameraWork() {
        player.cameraControl.SetView(counterCameraView, cameraWorkSpeed, true, player);
        enemy.cameraControl.SetView(counterCameraView, cameraWorkSpeed, true, player);
        if (GameManager.instance.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE) {
            CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_LEFT, cameraWorkSpeed, true, player);
        } else {
            CameraManager.instance.SetSplit(SplitViewControl.SplitState.SHOW_RIGHT, cameraWorkSpeed, true, player);
        }
        StartCoroutine(ReleaseCameraView());
    }

    /// <summary>
    /// After waitTime seconds, or at once if waitTime is 0 or less, the cameras are unlocked and
    /// any ball still bound is released.
    /// </summary>
    IEnumerator ReleaseCameraView() {
        if (waitTime > 0) {
            yield return new WaitForSeconds(waitTime);
        }

        player.cameraControl.Unlock(player);
        enemy.cameraControl.Unlock(player);
        CameraManager.instance.Unlock(player);
        if (ball) {
            DeactiveCounter(ball);
        }
        yield return null;
    }
}
