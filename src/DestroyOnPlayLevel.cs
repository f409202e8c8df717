/*
 * Destroys its own game object when the multiplayer matching level or the single-play level loads.
 */
using UnityEngine;

public class DestroyOnPlayLevel : MonoBehaviour {

    void OnLevelWasLoaded(int level)
    {
        if( level == GlobalDictionary.MultiPlayMatchingLoadLevel ||
            level == GlobalDictionary.SinglePlayLoadLevel ){

            Destroy( gameObject );
        }
    }

}
