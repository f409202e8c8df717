/*
 * Shows the end-of-match results for the local player. Start shows the character's photo, launches
 * ResultViewLoop and then disables Update. The loop picks the left or right result from
 * GameManager by localPlayerSide, animates each stat with CountUp, computes a total, updates the
 * stored best score and shows the win or lose banner. After a one-second wait it polls the lobby
 * and retry buttons each frame. The CountUp coroutines run at the same time and share
 * lastCountPlay, so their tick sounds are throttled together.
 */
using UnityEngine;
using System.Collections;

public class ResultViewManager : MonoBehaviour {

    public LobbyMainPhoto       mainPhoto;

    public HUIButton            lobbyButton;

    public HUIButton            retryButton;

    // uses counter unit
    public GUIText              maxCombo;
    public GUIText              perfectTouch;
    public GUIText              counter;
    public GUIText              energy;

    // uses best score
    public GUIText              bsetScore;

    // uses total score
    public GUIText              totalScore;

    public GameObject           youWin;

    public GameObject           youLose;


    GameManager                 gameManager;

    /// <summary>
    /// Time of the last tick sound. It is shared by every running CountUp.
    /// </summary>
    float                       lastCountPlay;

    /// <summary>
    /// Minimum number of seconds between two tick sounds.
    /// </summary>
    public float                soundInverval = 0.055f;


    // ----------------------------------------------------
    // Setup 
    // ----------------------------------------------------

	void Awake () {
        if( !mainPhoto ){
            Debug.LogError("ResultViewManager : mainPhoto is null");
        }

        if( !lobbyButton ){
            Debug.LogError("ResultViewManager : lobbyButton is null");
        }

        if( !maxCombo ){
            Debug.LogError("ResultViewManager : maxCombo is null");
        }

        if( !perfectTouch ){
            Debug.LogError("ResultViewManager : perfectTouch is null");
        }

        if( !counter ){
            Debug.LogError("ResultViewManager : counter is null");
        }

        if( !energy ){
            Debug.LogError("ResultViewManager : energy is null");
        }

        if( !bsetScore ){
            Debug.LogError("ResultViewManager : bsetScore is null");
        }

        if( !totalScore ){
            Debug.LogError("ResultViewManager : totalScore is null");
        }

        if( !youWin ){
            Debug.LogError("ResultViewManager : youWin is null");
        }

        else{
            // Both banners stay hidden until the result is known.
            youWin.SetActive( false );
        }


        if( !youLose ){
            Debug.LogError("ResultViewManager : youLose is null");
        }

        else{
            youLose.SetActive( false );
        }
	}
    
    void Start()
    {
        gameManager = GameManager.instance;

        // Shifted down by one and clamped at zero, so an index of 0 or 1 both show photo 0.
        int characterIndex = GlobalDictionary.GetIndex( gameManager.localPlayerType ) - 1;

        if( characterIndex < 0 ){
            characterIndex = 0;
        }


        mainPhoto.Show( characterIndex );

        StartCoroutine( ResultViewLoop() );

        // Only Update stops here. The coroutine started above keeps running on a disabled
        // component.
        enabled = false;


        lobbyButton.clickSound = GlobalSoundBank.instance.soundButton;

        // retryButton is optional, while lobbyButton is used without a check.
        if( retryButton ){
            retryButton.clickSound = GlobalSoundBank.instance.soundButton;
        }

        lastCountPlay = 0.0f;
    }



    // ----------------------------------------------------
    // Resource
    // ----------------------------------------------------

    IEnumerator ResultViewLoop()
    {
        // Waits two frames before reading the results from GameManager.
        yield return null;
        yield return null;

        // ----------------------------------------------------
        // Score calculate and display
        // ----------------------------------------------------

        if( gameManager.localPlayerSide == PlayerInfo.PlayerStand.LEFT_SIDE ){
            StartCoroutine(CountUp( maxCombo, gameManager.leftPlayerResult.maxCombo ) );
            StartCoroutine(CountUp( perfectTouch, gameManager.leftPlayerResult.perfectCount ) );
            StartCoroutine(CountUp( counter, gameManager.leftPlayerResult.counter ) );
            StartCoroutine(CountUp( energy, gameManager.leftPlayerResult.energy ) );

            // CALC TOTAL SCORE
            int total = gameManager.leftPlayerResult.maxCombo * 
                gameManager.leftPlayerResult.counter * 100
                + gameManager.leftPlayerResult.energy
                + gameManager.leftPlayerResult.playScore;

            // Example: maxCombo 5, counter 3, energy 200, playScore 1000 gives 5*3*100 + 200 +
            // 1000 = 2700. A win adds 100000, for 102700.
            if( gameManager.leftPlayerResult.isWon ){
                total += 100000;
            }


            int bestScore = PlayerPrefs.GetInt( "Best Score", 0 );

            // Both sides share one "Best Score" key. It is replaced only by a strictly higher
            // total, so the label shows the larger of the stored value and this total.
            if( bestScore < total ){
                Debug.Log("BEST SCORE ::: NEW RECORD! " + bestScore + " => " + total);

                bestScore = total;

                PlayerPrefs.SetInt( "Best Score", bestScore );
            }

            bsetScore.text = bestScore.ToString();


            // result total
            StartCoroutine(CountUp( totalScore, total ) );


            if( gameManager.leftPlayerResult.isWon ){
                youWin.SetActive( true );
                youLose.SetActive( false );
            }

            else{
                youWin.SetActive( false );
                youLose.SetActive( true );
            }
        }

        else{
            // Mirrors the left branch using rightPlayerResult.
            StartCoroutine(CountUp( maxCombo, gameManager.rightPlayerResult.maxCombo ) );
            StartCoroutine(CountUp( perfectTouch, gameManager.rightPlayerResult.perfectCount ) );
            StartCoroutine(CountUp( counter, gameManager.rightPlayerResult.counter ) );
            StartCoroutine(CountUp( energy, gameManager.rightPlayerResult.energy ) );


            // CALC TOTAL SCORE
            int total = gameManager.rightPlayerResult.maxCombo * 
                        gameManager.rightPlayerResult.counter * 100
                        + gameManager.rightPlayerResult.energy
                        + gameManager.rightPlayerResult.playScore;

            if( gameManager.rightPlayerResult.isWon ){
                total += 100000;
            }


            int bestScore = PlayerPrefs.GetInt( "Best Score", 0 );

            if( bestScore < total ){
                Debug.Log("BEST SCORE ::: NEW RECORD! " + bestScore + " => " + total);

                bestScore = total;

                PlayerPrefs.SetInt( "Best Score", bestScore );
            }

            bsetScore.text = bestScore.ToString();


            // result total
            StartCoroutine(CountUp( totalScore, total ) );


            if( gameManager.rightPlayerResult.isWon ){
                youWin.SetActive( true );
                youLose.SetActive( false );
            }

            else{
                youWin.SetActive( false );
                youLose.SetActive( true );
            }
        }





        // WAIT FOR LOBBY BUTTON TOUCHED
        yield return new WaitForSeconds(1);

        // GameManager.GoGame is called only after the stats have been shown for a second.
        gameManager.GoGame();

        while( true ){

            yield return null;

            // Lobby is checked first, so if both buttons report a click in the same frame, the
            // lobby wins.
            if( lobbyButton.IsClicked() ) {
                GameManager.instance.LoadScene( GlobalDictionary.LobbyLoadLevel );

                Destroy( gameObject );

                break;
            }

            else if( retryButton && retryButton.IsClicked() ){
                // Network play retries through the matching scene. Otherwise the single-play level
                // reloads directly.
                if( gameManager.isNetworkPlay  ){
                    GameManager.instance.LoadScene( GlobalDictionary.MultiPlayMatchingLoadLevel );
                }

                else{
                    GameManager.instance.LoadScene( GlobalDictionary.SinglePlayLoadLevel );
                }

                Destroy( gameObject );

                break;
            }
        }
    }

    IEnumerator         CountUp( GUIText text, int value )
    {
        // This gives about 100 steps. For value 2700, inc is 27, so ix runs 0, 27, ... 2700. A
        // value under 100 rounds inc to 0, which is raised to 1.
        int inc = value / 100;

        if( inc < 1 ){
            inc = 1;
        }


        AudioSource         mySFX = GUIRoot.instance.GetUISFXAudio();

        // For a negative value the loop does not run, and only the final line sets the text.
        for( int ix = 0; ix <= value; ix += inc ){
            text.text = ix.ToString();

            float deltaTime = Time.time - lastCountPlay;

            // A tick plays only if more than soundInverval has passed since any counter's last
            // tick and the UI audio source is idle.
            if( deltaTime > soundInverval ){
                lastCountPlay = Time.time;

                if( !mySFX.isPlaying && GlobalSoundBank.instance.soundResultCountUp ){
                    mySFX.PlayOneShot( GlobalSoundBank.instance.soundResultCountUp );
                }
            }

            // Each step waits at least 0.01 seconds and at least one frame, so a count of 101
            // steps lasts one second or more.
            yield return new WaitForSeconds( 0.01f );
        }

        // Writes the exact value, because the steps can stop short of it. For 350, inc is 3 and
        // the last ix is 348.
        text.text = value.ToString();
    }


}
