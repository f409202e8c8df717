/*
 * Runs the handshake in the matching scene between two connected devices. Once NetworkManager
 * reports a friend, each side announces its chosen character by buffered RPC, and the RPC handlers
 * set the shared ready flags and the player types on GameManager. When both flags are set, the
 * server starts the move to the gameplay scene on both machines. The Update after goToPlayScene is
 * set disables the component and starts a coroutine that waits for the loading view's duration
 * before loading the multiplayer level. Pressing Escape while matching disconnects and returns to
 * the lobby instead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class MatchingManager : MonoBehaviour {

    public LoadingViewControl       networkWaiting;

    public LoadingViewControl       loadingView;

    // MUTIPLAY GAME CONNECTED DONE
	bool goToPlayScene;

    // NETWORK CONNECTED BUT NOT MATCHED
    // LOCAL OR FRIEND IS NOT READY TO PLAY
    // PLAYER2 ENTER
    public bool    isServerReadyToPlay;

    /// <summary>
    /// Set to true only by ClientReadyToPlayRemote. Together with isServerReadyToPlay it gates the
    /// switch to the play scene.
    /// </summary>
    public bool    isClientReadyToPlay;

    NetworkManager  networkManager;

    GameManager     gameManager;



    //---------------------------------------------------------
    //
    // Setup
    //
    //---------------------------------------------------------

	void Awake () {
        if( !loadingView ){
            Debug.LogError("NetworkManager : loadingView is null");
        }
	}
    
    void Start()
    {
        goToPlayScene = false;

        isServerReadyToPlay = false;
        isClientReadyToPlay = false;

        networkManager = NetworkManager.instance;
        gameManager = GameManager.instance;

        // disable other network wait loading view
        GameObject networkLoadingView = GameObject.Find("Network Loading View");

        // If a loading view already exists, the one assigned to this scene is destroyed and the
        // found one is used in its place. Otherwise the assigned one is shown.
        if( networkLoadingView ){
            Destroy( networkWaiting.gameObject );

            networkWaiting = networkLoadingView.GetComponent<LoadingViewControl>();

            Debug.Log("FOUND :: networkWaiting = " + networkWaiting );
        }

        else{
            Debug.LogWarning("NOT FOUND :: networkWaiting" );

            networkWaiting.ShowLoading();
        }

        // Quitting is blocked while matching. It is allowed again on the Escape path and on the
        // going-to-play path.
        GUIRoot.instance.quitAvaiable = false;
    }



    //---------------------------------------------------------
    //
    // MAIN LOOP
    //
    //---------------------------------------------------------

	void Update ()
    {
        if( !goToPlayScene ){       // D-MULTIPLAY
            if( networkManager.friendConnected ){       // MATCHED
                // Send PlayerInfo RPC

                if( Network.isServer ){ // LEFT SIDE
                    // RPC CALL
                    if( !isServerReadyToPlay ){
                        // Sent every frame until the handler sets the flag. AllBuffered also runs
                        // it on this machine and replays it to peers that connect later.
                        networkView.RPC("ServerReadyToPlayRemote", RPCMode.AllBuffered, 
                                         GlobalDictionary.GetIndex( gameManager.localPlayerType ) );
                    }

                    // The server always plays the left side and the client the right side.
                    // ServerReadyToPlayRemote and ClientReadyToPlayRemote fill leftPlayerType and
                    // rightPlayerType to match.
                    GameManager.instance.localPlayerSide = PlayerInfo.PlayerStand.LEFT_SIDE;

                }

                else{                   // RIGHT SIDE
                    // RPC CALL
                    if( !isClientReadyToPlay ){
                        networkView.RPC("ClientReadyToPlayRemote", RPCMode.AllBuffered, 
                                         GlobalDictionary.GetIndex( gameManager.localPlayerType ) );
                    }

                    GameManager.instance.localPlayerSide = PlayerInfo.PlayerStand.RIGHT_SIDE;
                }
            }


            if( isServerReadyToPlay && isClientReadyToPlay ){       // GO D-MULTIPLAY
                gameManager.isServer = Network.isServer;

                gameManager.isNetworkPlay = true;

                // Only the server starts the switch. It runs the handler locally and sends it to
                // the other side, so both machines set goToPlayScene.
                if( Network.isServer ){         // MUST START THIS ENTER FROM SERVER SIDE
                    GoToNetworkPlaySceneRemote();

                    networkView.RPC("GoToNetworkPlaySceneRemote", RPCMode.OthersBuffered);
                }
            }


            // BACK BUTTON

            if( Input.GetKeyDown(KeyCode.Escape) ){
                // DISCONNECTED ! --> go back
                networkManager.Close();

                GUIRoot.instance.quitAvaiable = true;

                networkWaiting.HideLoading();

                loadingView.HideLoading();

                gameManager.PauseGame();

                // Once the component is disabled, every RPC handler returns early, so late calls
                // from the peer are ignored.
                enabled = false;

                gameManager.LoadScene(GlobalDictionary.LobbyLoadLevel);
            }
        }


        else{   // D-MULTIPLAY GOING-TO-PLAY
            GUIRoot.instance.quitAvaiable = true;


            // Disabled before the coroutine starts, so this branch runs once and later RPCs are
            // ignored.
            enabled = false;

            StartCoroutine( LoadAfterSec( loadingView.showDuration ) );
        }
    }



    //---------------------------------------------------------
    //
    //  LOAD GAMEPLAY SCENE
    //
    //---------------------------------------------------------

    IEnumerator     LoadAfterSec( float sec )
    {
        // The argument is the reciprocal of the wait: a two-second loading view passes 0.5.
        JukeBox.instance.StopMusic( 1.0f / sec );

        Debug.Log("LoadAfterSec : " + sec);

        yield return new WaitForSeconds( sec );


        Debug.Log("LoadAfterSec : Load MultiPlayLoadLevel");

        // The object is destroyed only when LoadScene reports success. Otherwise it stays,
        // disabled.
        if( GameManager.instance.LoadScene(GlobalDictionary.MultiPlayLoadLevel) ){
            Debug.Log("LoadAfterSec : Load MultiPlayLoadLevel : " + gameManager.state);


            Destroy( gameObject );
        }
    }



    //---------------------------------------------------------
    //
    //  RPC
    //
    //---------------------------------------------------------

    [RPC]
    public void             GoToNetworkPlaySceneRemote()
    {
        // Every handler drops its call once this component is disabled.
        if( !enabled ){
            return;
        }

        networkWaiting.HideLoading();

        loadingView.ShowLoading();

        goToPlayScene = true;


        // PAUSE GAME
        gameManager.PauseGame();
    }

    [RPC]
    public void             ServerReadyToPlayRemote(int characterTypeIndex)
    {
        if( !enabled ){
            return;
        }

        // Turns the index back into a type, reversing the GlobalDictionary.GetIndex call the
        // sender made.
        GlobalDictionary.CharacterType characterType = GlobalDictionary.GetCharacterType( characterTypeIndex );

        isServerReadyToPlay = true;

        gameManager.leftPlayerType = characterType;
    }

    [RPC]
    public void             ClientReadyToPlayRemote(int characterTypeIndex)
    {
        if( !enabled ){
            return;
        }

        GlobalDictionary.CharacterType characterType = GlobalDictionary.GetCharacterType( characterTypeIndex );

        isClientReadyToPlay = true;

        gameManager.rightPlayerType = characterType;
    }

}
