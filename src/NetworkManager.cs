using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton that pairs two phones over LAN broadcast messages, decides who hosts by
/// comparing GUIDs, then opens or joins a one-player legacy Network session.
/// </summary>
[RequireComponent(typeof(GamePeerUDPNotifier))]
public class NetworkManager : MonoBehaviour {

    // networks port
    public int                      networkPlayPort = 25005;        // 2 player self game play 

    // match friend time out
    public float                    waitTimeOut   = 10;

    // group play password
    public string                   groupPlayPassword = "GSWGroupPlay";

    public static NetworkManager    instance;
    
    public NetworkManagerState      state;                          // Network Manager State

	public int 				        playerCount;		            // Connected Player Count

	public bool 			        isServerReady;
    public bool 		            isConnectedToServer;
    public bool 			        isConnectingToServer;

    public NetworkPlayer            matchedPlayer;


    GamePeerUDPNotifier             gamePeerMonitor;

    public bool                     amIMatched;                     // 내가 매칭이 된 상태인지 확인
    public bool                     friendConnected;                // 그리고 정말로 접속이 살아 있는지 확인 

    public string                   friendName;                     // 매칭된 상대방 이름
    public string                   friendGUID;                     // 매칭된 상대방 GUID    -- 핸드폰마다 고유한 것
    public string                   friendIPAddress;                // 매칭된 상대방 IP 주소 -- LAN 상에서 얻은 것

    public NetworkPlayer            myFriend;                       // 상대방 접속 정보

    LinkedList<PeerMessage>         peerMessages;                   // 상대방으로부터 온 메시지
    GameManager                     gameManager;


    public bool                     isGamePlaying;                  // 게임이 이미 시작되었는지 여부

    bool                            isGroupPlayMode;

    bool                            isGroupPlayServer;

    bool                            networkDisconnectedFlag;

    bool                            processNetworkDisconnected;

    public enum NetworkManagerState
    {
		NONE,
		INTRODUCING_MYSELF,             // 나를 소개 중. GUID 냈고 자꾸 다른 사람이 나를 찾고 있군..
        WAIT_FOR_SERVER_OPEN,			// 상대방을 찾았고 상대방이 호스트일수도 있으니 좀 기다려 본다.
		TRYING_TO_CONNECT_TO_SERVER,	// 상대방을 찾았고 상대방이 호스트가 아니라 곧 서버에 연결한다. 서버에 접속 시도 중.
		OPEN_SERVER,					// 상대방을 찾았고 내가 서버로서 본격적으로 게임 시작될 때까지 기다림.
		WAIT_FOR_CLIENTS,				// 상대방을 찾았고 내가 서버로서 본격적으로 게임 시작될 때까지 기다림.
		CLIENT_CONNECTED,				// 상대방을 찾았고 우리는 네트워킹 상태가 되었고 본격적으로 시작할 준비 완료. 
		CONNECTED_TO_SERVER,			// 상대방을 찾았고 우리는 네트워킹 상태가 되었고 본격적으로 시작할 준비 완료. 
		READY_TO_PLAY					// 상대방을 찾았고 내 정보는 보냈으니 상대방에 내 정보도 보내면서 게임플레이 들어갈 준비 
    };



    //---------------------------------------------------------
    //
    //       Setup
    //
    //---------------------------------------------------------

    void Awake()
    {
        // The first instance survives scene loads; later copies disable and destroy themselves.
        if( instance == null ){
            instance = this;

            DontDestroyOnLoad(gameObject);
        }

        else{
            enabled = false;
            Destroy( gameObject );
            return;
        }
    }

    void Start()
    {
        // Start may still run on a duplicate in the frame Destroy was requested, so it repeats the
        // singleton check.
        if( instance != this ){
            enabled = false;
            return;
        }


        networkDisconnectedFlag = false;

        isGroupPlayMode = false;

        isGroupPlayServer = false;

        gameManager = GameManager.instance;


        peerMessages = new LinkedList<PeerMessage>( );


        gamePeerMonitor = GetComponent<GamePeerUDPNotifier>();

        // 메시지를 받는 경우 호출 하라
        gamePeerMonitor.SetGamePeerListener( new GamePeerUDPNotifier.GamePeerListener( GamePeerMessage ) );



        if( Application.platform == RuntimePlatform.Android ){
            // In group-play mode the platform decides who hosts, so GUID matching is skipped and
            // the fixed password is used.
            if( GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayConnected() ){
                isGroupPlayMode = true;

                Debug.Log("GSW_NETWORK_MANAGER : GroupPlay DETECTED!");

                // START NOTIFY
                gamePeerMonitor.StartMonitor();


                if( GalaxySoccerWarsAndroidPlugIn.instance.IsGroupoPlayServer() ){
                    StartServer ();

                    Debug.Log("GSW_NETWORK_MANAGER : GroupPlay Server Staeted!");

                    gamePeerMonitor.SendPeerMessage ("Connect to me baby.");

                    isGroupPlayServer = true;
                }

                else{
                    isGroupPlayServer = false;
                    Debug.Log("GSW_NETWORK_MANAGER : Wait for GroupPlay server is ready.");
                }
            }
        }

        else{
            isGroupPlayMode = false;

            StartMonitoring ();
        }
    }

	void StartMonitoring() {
		// 네트워크 초기화 
		ResetConnection ();

        // START NOTIFY
        gamePeerMonitor.StartMonitor();


        // 상대방에게 나를 알림
		StartNotificaion();
	}

    void StopMonitoring() {
        // STOP NOTIFY
        StopNotificaion();

        gamePeerMonitor.StopMonitor();
    }

    void Update()
    {
        // Disconnect callbacks only set a flag; handling happens here so
        // ProcessNetworkDisconnected is started at most once until it clears its own guard.
        if( networkDisconnectedFlag ){
            networkDisconnectedFlag = false;

            if( !processNetworkDisconnected ){
                processNetworkDisconnected = true;

                StartCoroutine( ProcessNetworkDisconnected() );
            }
        }

        else if( peerMessages.Count > 0 ){
            // 상대방으로부터 온 메시지 처리
            
            LinkedListNode<PeerMessage> first = peerMessages.First;

            PeerMessage first_msg = first.Value;

            peerMessages.RemoveFirst();

            ProcessPeerMessage( first_msg );
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Level 4 marks play as started. Any level other than 3 or 4 ends networking and destroys
        // this singleton, so the next scene's copy starts over.
        Network.SetLevelPrefix(0);

        if(  level == GlobalDictionary.MultiPlayLoadLevel  ){
            isGamePlaying = true;
        }

        else{
		    isGamePlaying = false;

            if( level != GlobalDictionary.MultiPlayLoadLevel && 
                level != GlobalDictionary.MultiPlayMatchingLoadLevel ){
                Network.Disconnect();

                Destroy( gameObject );
            }
        }
    }



    //---------------------------------------------------------
    //
    //       PUBLIC RESOURCES
    //
    //---------------------------------------------------------

    public void Close()
    {
        Network.Disconnect();
    }



    //---------------------------------------------------------
    //
    //       NETWORK SPECIFIC
    //
    //---------------------------------------------------------

    void StartServer()
    {
        // Outside group play a server is opened only after a friend is known, because the friend's
        // GUID becomes the incoming password.
        if( isGroupPlayMode || friendGUID != null ) {
            Debug.Log("GSW_NETWORK_MANAGER: StartServer : " + networkPlayPort);

            state = NetworkManagerState.OPEN_SERVER;

            if( isGroupPlayMode ){
                // The client connects with its own myGUID as password, which matches the server's
                // stored friendGUID.
                Network.incomingPassword = groupPlayPassword;
            }

            else{
                Network.incomingPassword = friendGUID;
            }

            // 1명에게만 연결 가능
            Network.InitializeServer(1, networkPlayPort, !Network.HavePublicAddress() );
        }
    }



    //---------------------------------------------------------
    //
    //      여기서부터는 매칭 및 네트워크 연결을 처리 하기 
    //
    //---------------------------------------------------------
    //

    void ResetConnection()
    {
		// While a game is running the friend details are kept so the same peer can be reconnected.
		if( !isGamePlaying ){
			amIMatched = false;
			friendConnected = false;
			friendName = null;
			friendGUID = null;
			friendIPAddress = null;
		}

		isConnectedToServer = false;
		isConnectingToServer = false;

		state = NetworkManagerState.INTRODUCING_MYSELF;

		enabled = true;
	}



    // 상대방으로 연결 시도
    void ConnectToServer(string ipAddress)
    {
		// Guards against starting a second Connect while one is in progress or already connected.
		if( !isConnectingToServer && !isConnectedToServer ){
	        state = NetworkManagerState.TRYING_TO_CONNECT_TO_SERVER;

            Debug.Log("GSW_NETWORK_MANAGER: Connect To " + ipAddress);

		    isConnectingToServer = true;

			if( isGroupPlayMode ){
                Network.Connect( ipAddress, networkPlayPort, groupPlayPassword );
            }

            else{
		        Network.Connect( ipAddress, networkPlayPort, gamePeerMonitor.myGUID );
            }
		}
	}



    // 다른 phone의 Peer Monitor에서 온 메시지 받음
    void GamePeerMessage( string ipAddress, string guid, string msg) {

        // Called from the notifier; messages are only queued here and processed from Update one
        // per frame.
        peerMessages.AddLast( new PeerMessage( ipAddress, guid, msg ) );
    }



    //---------------------------------------------------------
    //       매칭 notify
    //---------------------------------------------------------

    void StartNotificaion()
    {
        string notifyMessage = "NotifyMe:#:" + gameManager.userName;
        gamePeerMonitor.SendPeerMessage( notifyMessage );

	    state = NetworkManagerState.INTRODUCING_MYSELF;
    }

    void StopNotificaion()
    {
        string notifyMessage = "NotifyMe:#:" + gameManager.userName;
        gamePeerMonitor.StopSendingPeerMessage( notifyMessage );
    }


    //
    // 다른 사람 Phone으로 전송한 메시지에 대한 응답 처리 
    //
    void ProcessPeerMessage( PeerMessage msg ) 
    {
        Debug.Log("ProcessPeerMessage : " + msg.ipAddress + " : " + msg.message);

        // 아직 상대방에 대해 다른 것 처리한 적이 없다.
        // 그냥 notify만 보냈다.
        // 그런데 상대방도 나를 notify 보냄을 확인 
        // 나는 아직 아무 결정도 못 했다.
        if( isGroupPlayMode ){
            // In group play only non-servers react, and only to the host's invitation.
            if( !isGroupPlayServer && !isGamePlaying && msg.message.StartsWith( "Connect to me baby." ) ) {
                ProcessConnectToMeMessage( msg );
            }
        }

        else if( !amIMatched && msg.message.StartsWith( "NotifyMe" ) ) {
            ProcessNotifyMeMessage( msg );
        }

        // 상대방이 나를 notify 한적 없는데
        // 나를 server로 찾아옴 
        // server로 나를 찾아옴을 보고 알았다. => 누군가가 나를 notify 함.
        else if( !friendConnected && !isGamePlaying && msg.message.StartsWith( "Connect to me baby." ) ) {
            ProcessConnectToMeMessage( msg );
        }
    }



    //
    // 상대방으로부터 온 notify 처리 
    //
    void ProcessNotifyMeMessage( PeerMessage msg ){
        // 1. 상대방이 GUID 보냈고, IP 주소 알았다.

        Debug.Log( "Peer Found : " + msg.ipAddress + " : " + msg.message );

        // NotifyMe:#: name 에서 이름을 분리해내기
        string[] split = msg.message.Split( new string[]{ ":#:" }, System.StringSplitOptions.RemoveEmptyEntries );

        if( split.Length == 2 ){
            amIMatched = true;
            friendConnected = false;
            friendName = split[1];
            friendGUID = msg.guid;
            friendIPAddress = msg.ipAddress;

            Debug.Log( "Friend Name = " + friendName );
            Debug.Log( "Friend GUID = " + friendGUID );

            // The coroutine is tied to this GUID, so a later match with another peer is not
            // cleared by this timeout.
            StartCoroutine( CheckFriendMatchTimeOut( friendGUID ) );

            // Both phones compare the same pair of GUIDs with opposite results, so exactly one
            // hosts. Equal GUIDs would make both hosts or both clients, so the match is dropped.
            int compare = gamePeerMonitor.CompareGUID( friendGUID );
            Debug.Log( "GUID Compare = " + compare );

            if( compare == 0 ){     // MATCHING ERROR
                // THIS MEANS GUID is SAME !! 
                Debug.LogWarning( "GUID Same Error : " + gamePeerMonitor.myGUID + " <=> " + friendGUID );
                amIMatched = false;
                friendConnected = false;
                friendName = null;
                friendGUID = null;
                friendIPAddress = null;
            }

            else if( compare > 0 ){     // SERVER
                StartServer();
                gamePeerMonitor.SendPeerMessage( "Connect to me baby.", waitTimeOut );

                Debug.Log( "Invite : " + friendName + "@" + friendGUID);
            }

            else{
                Debug.Log( "Visit : " + friendName + "@" + friendGUID);

                // The lower-GUID side opens nothing and waits for the host's "Connect to me baby."
                // invitation.
                state = NetworkManagerState.WAIT_FOR_SERVER_OPEN;
                // 이쪽에는 별다른 일 없다. 서버가 "Connect to me baby."를 보내 줄 것이다. 나는 가만히 기다린다.
            }
        }
    }


    //
    // 상대방으로부터 온 "Connect to me baby." 처리 
    // 
    void ProcessConnectToMeMessage( PeerMessage msg ){
        if( !isGamePlaying ){
            Debug.Log( "ProcessConnectToMeMessage : " + msg.ipAddress + " : " + msg.message );


            Debug.Log( "Invitation from : " + msg.ipAddress + " : " + msg.message);

            amIMatched = true;
            friendGUID = msg.guid;
            friendIPAddress = msg.ipAddress;

            // 2. 먼저 찾아오긴 했지만 정보가 없다.
            // 상대방이 호스트로서 동작하고 있는지는 모르니
            // notify에서 받은 IP 주소를 확인하고 "Connect to me baby." 보냈으니.
            // 호스트 세션에 접속하자!
            ConnectToServer( msg.ipAddress );
        }
    }



    //
    // 매칭이 완료된 상태이므로 친구와 다시 접속하자 
    //
    void ReconnectToMyFriend() {
        Debug.Log( "ReconnectToMyFriend : Connect to " + friendName + " @ " + friendIPAddress + ", " + friendGUID );

        ConnectToServer( friendIPAddress );
    }



    //
    // 우리들이 만나지 못하면 야속한 notify를 포기한다.  
    //
	IEnumerator CheckFriendMatchTimeOut( string friendGUID ) {
        yield return new WaitForSeconds( waitTimeOut );

        // 아직 최초 찾는 상대방에 대해 처리를 못하고 있다.
        // 상대방 GUID 의 원격 친구가 10 초 이상 notify에 대한 반응을 보이지 않고 있다. 해당 친구 포기한다.
        if( this.friendGUID != null && this.friendGUID.Equals( friendGUID ) && !friendConnected ) {
            Debug.Log( "CheckFriendMatchTimeOut : TIMED-OUT : remote friend guid " + friendGUID + " at " + friendIPAddress );

            amIMatched = false;
            friendConnected = false;
            friendName = null;
            this.friendGUID = null;
            friendIPAddress = null;

            if( isServerReady ){
                // 이미 연결을 준비했고 끊었으니
                Network.Disconnect();
            }

            state = NetworkManagerState.INTRODUCING_MYSELF;
        }
	}






    //---------------------------------------------------------
    // 서버로서의 시작 처리 Callback 함수 
    //---------------------------------------------------------

    void OnServerInitialized() {
        Debug.Log("GSW_NETWORK_MANAGER: Server initialized and ready");

        isServerReady = true;

	    state = NetworkManagerState.WAIT_FOR_CLIENTS;


        // 누군가 나를 찾아 올 수 있으므로 Connect to me baby를 또 보낸다.
        gamePeerMonitor.SendPeerMessage( "Connect to me baby.", waitTimeOut );
    }



    //
    // 내가 서버 호스트로서 상대방이 접속할 때 Callback 함수
    // 
    void OnPlayerConnected(NetworkPlayer player) {

        // A second connection is dropped even with the one-connection limit, keeping myFriend
        // fixed.
        if( friendConnected ){
            // ignore more
            Debug.Log("GSW_NETWORK_MANAGER: Already have friend. ");

            Network.CloseConnection(player, true);
        }


        else{
            myFriend = player;

		    playerCount++;

            Debug.Log("GSW_NETWORK_MANAGER: Player " + playerCount + " connected from " + player.ipAddress + ":" + player.port);
            friendConnected = true;


            // Both the notify broadcast and the repeated invitation stop once paired, so no third
            // phone is drawn in.
            StopMonitoring();
            gamePeerMonitor.StopSendingPeerMessage( "Connect to me baby." );

		    state = NetworkManagerState.CLIENT_CONNECTED;


            if( isGamePlaying && gameManager.isBadNetworking ){
                gameManager.NetworkingRestored();
            }
        }
    }



    //
    // 서버 접속이 끊겼을 때 Callback 함수 
    //
    void OnPlayerDisconnected( NetworkPlayer player ) {
        Debug.Log("GSW_NETWORK_MANAGER: Clean up after player " + player);

        // Clears the player's buffered RPCs and objects so a later connection does not replay
        // them.
        Network.RemoveRPCs( player );
        Network.DestroyPlayerObjects( player );

        playerCount --;

        friendConnected = false;
        amIMatched = false;

        enabled = true;

        // Unity calls this from its network callback; the flag defers the scene change to Update.
        networkDisconnectedFlag = true;
    }



    //---------------------------------------------------------
    //
    // 서버에 접속했을 때 Callback 함수 
    //
    //---------------------------------------------------------

    void OnConnectedToServer() {
        Debug.Log("GSW_NETWORK_MANAGER: Connected to server");

	    state = NetworkManagerState.CONNECTED_TO_SERVER;

	    isConnectedToServer = true;
	    isConnectingToServer = false;
        friendConnected = true;


        StopMonitoring();


        if( isGamePlaying && gameManager.isBadNetworking ){
            gameManager.NetworkingRestored();
        }
    }


    //
    // 서버 연결이 중단되었을 때 Callback 함수 
    //
    void OnDisconnectedFromServer( NetworkDisconnection info ) {

        if( Network.isServer ){
            Debug.Log("GSW_NETWORK_MANAGER: Local server connection disconnected");
        }


        else{
            if( info == NetworkDisconnection.LostConnection ){
                Debug.Log("GSW_NETWORK_MANAGER: Lost connection to the server");
            }


            else{
                Debug.Log("GSW_NETWORK_MANAGER: Successfully diconnected from the server");
            }
        }


	    isConnectedToServer = false;
	    isConnectingToServer = false;
        friendConnected = false;
        amIMatched = false;

        // 연결을 하러 간다고 가정했는데 끊겼어.. -> 이런 상황은 무조건 처음부터 다시해.
        enabled = true;


        networkDisconnectedFlag = true;
    }



    //
    // 서버에 접속하려고 했는데 실패했을 때 Callback 함수 
    //
    void OnFailedToConnect(NetworkConnectionError error) {
		// Ignored if a connection already exists, so a stale failure does not reset a live
		// pairing.
		if( !isConnectedToServer && playerCount <= 0 ){
	        Debug.Log("GSW_NETWORK_MANAGER: Could not connect to server: " + error);

		    isConnectedToServer = false;
		    isConnectingToServer = false;
            friendConnected = false;
            amIMatched = false;

	        state = NetworkManagerState.INTRODUCING_MYSELF;
        }
    }




    //---------------------------------------------------------
    //
    //  Handles the event in which one of the network-
    //  connected platform's player suddenly quits the game.
    //
    //---------------------------------------------------------

    IEnumerator         ProcessNetworkDisconnected()
    {
        // The short wait lets other disconnect callbacks settle before the game is paused and the
        // lobby reloaded.
        yield return new WaitForSeconds( 1.0f );

        if( InPlayManager.instance && InPlayManager.instance.isGamePlaying )
        {
            // IN-GAME and GAME-LOAD
            if( Application.loadedLevel == GlobalDictionary.SinglePlayLoadLevel
                || Application.loadedLevel == GlobalDictionary.MultiPlayLoadLevel ){

                gameManager.PauseGame();

                if( isGamePlaying ){
                    gameManager.NetworkDisconnected();
                }


                yield return new WaitForSeconds( 1.0f );

                gameManager.LoadScene(GlobalDictionary.LobbyLoadLevel);
            }
        }

        // The guard is reset on every path, so a disconnect while no game is in play does not
        // leave later disconnects unhandled.
        processNetworkDisconnected = false;
    }



    //---------------------------------------------------------
    //       상대방으로부터 전송된 message
    //---------------------------------------------------------

	public class PeerMessage {
		public string ipAddress;        // 상대방 IP 주소
		public string guid;             // 상대방 GUID 정보 
		public string message;          // 상대방의 text 메시지

		public PeerMessage(string ipAddress, string guid, string message) {
			this.ipAddress = ipAddress;
			this.guid = guid;
			this.message = message;
		}
	}

}
