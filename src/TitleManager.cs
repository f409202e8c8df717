/*
 * Fades the title image in and leaves for the lobby on a touch or once timeOut runs down. It also
 * calls GoGame on a GameManager that is in the ready state.
 */
using UnityEngine;

public class TitleManager : MonoBehaviour 
{

    //---------------------------------------------------------
    //
    //  GAME Scene JUST IDLE
    //
    //---------------------------------------------------------

    public GUITexture       titleScreen;            // TouchToPlay screen

    public float            timeOut = 5;

    public float            titleFadeInSpeed = 0.5f;


    Color                   titleGUIColor;
    /// <summary>
    /// Starts at 0 and climbs to 1; it drives the alpha Lerp.
    /// </summary>
    float                   phase;


    
    //----------------------------------------------------
    // Resource
    //----------------------------------------------------

    // Just for Initializing
	void Start () 
    {
        // Half-intensity grey that starts fully transparent.
        titleGUIColor = new Color( 0.5f, 0.5f, 0.5f, 0.0f );
    }

    // Update is called once per frame
    void Update () 
    {
        if( GameManager.instance.state == GameManager.GameState.GAMESTATE_READY ){
            GameManager.instance.GoGame();
        }


        // if touch screen
        // go to lobby
        // after 5 seconds
        if( timeOut < 0.0f || Input.touchCount > 0 ){
            // Checked before the countdown. The default timeOut of 5 leaves after about five
            // seconds.
            GameManager.instance.LoadScene( GlobalDictionary.LobbyLoadLevel );
            enabled = false;

            Destroy( gameObject );
            return;
        }



        // DISPLAY
        timeOut -= Time.deltaTime;

        titleGUIColor.a = Mathf.Lerp(0.0f, 1.0f, phase);
        titleScreen.color = titleGUIColor;
        // With titleFadeInSpeed 0.5, phase reaches 1 after two seconds, at full opacity.
        phase += Time.deltaTime * titleFadeInSpeed;

        // Clamped so the alpha stays at 1 after the fade.
        if( phase > 1.0f ) phase = 1.0f;
    }


}
