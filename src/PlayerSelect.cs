/*
 * Maps the rotation of a TransformWheel of character models to a selected character. Awake hands
 * the wheel the players' transforms, and Start selects defaultPlayerIndex. LateUpdate derives the
 * index from the wheel's currentIndex each frame, refreshes the main photo when it changes, and
 * writes the chosen type to GameManager.
 */
using UnityEngine;

public class PlayerSelect : MonoBehaviour {

    public PlayerInfo[]         player;

    public LobbyMainPhoto       mainPhoto;

    public TransformWheel       wheel;

    public GUIText              userName;

    // set variable in inspector when you need
    public int                  defaultPlayerIndex = 2;

    public GlobalDictionary.CharacterType myPlayerType;

    public PlayerInfo           currentPlayer;

    public int                  playerIndex;
    public int                  previousPlayerIndex;


    // Use this for initialization
    void Awake()
    {
        if( !mainPhoto ){
            Debug.LogError("PlayerSelect : mainPhoto is null.");
        }

        if( !wheel ){
            Debug.LogError("PlayerSelect : wheel is null.");
        }

        // make transforms for TransformWheel
        wheel.transforms = new Transform[player.Length];

        // Wheel slot i holds player i, so wheel positions line up with the player array.
        for( int i = 0; i < player.Length; i++ ){
            wheel.transforms[i] = player[i].transform;
        }

        // Starting at -1 means the first LateUpdate always differs and shows the photo.
        previousPlayerIndex = -1;
    }

    void Start()
    {
        if( userName ){
            userName.text = GameManager.instance.userName + " " + GameManager.instance.userCountry;
        }

        currentPlayer = player[defaultPlayerIndex];

        myPlayerType = currentPlayer.characterType;

        playerIndex = defaultPlayerIndex;
        Debug.Log("PlayerSelect : 1 : playerIndex = " + playerIndex);

        wheel.clickSound = GlobalSoundBank.instance.soundScroll;
    }

    void LateUpdate()
    {
        // clockwise : left scroll : index = 0, 1, 2, ... size
        playerIndex = ( defaultPlayerIndex - wheel.currentIndex ) % player.Length;

        // The C# remainder can be negative. With defaultPlayerIndex 2, currentIndex 4 and 5
        // players, (2-4)%5 gives -2, which becomes 3.
        if( playerIndex < 0 ){
            playerIndex += player.Length;
        }


        if( previousPlayerIndex != playerIndex ){
            previousPlayerIndex = playerIndex;

            Debug.Log("PlayerSelect : 2 : playerIndex = " + playerIndex);

            mainPhoto.Show( playerIndex );
        }


        // Refreshed every frame, whether or not the index changed.
        currentPlayer = player[playerIndex];

        myPlayerType = currentPlayer.characterType;

        if( GameManager.instance ){
            GameManager.instance.localPlayerType = myPlayerType;
        }
    }
}
