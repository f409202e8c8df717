/*
 * Holds a render texture reference for other code to read; Start does nothing.
 */
using UnityEngine;

public class EnemyView : MonoBehaviour {
    public RenderTexture enemyViewTexture;

    void Start () {
	    
	}
}
