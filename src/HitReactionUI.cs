/*
 * Shows one of three feedback prefabs, good, bad or perfect, at the player's combo indicator
 * target shifted by delta. Only one is kept: each call first destroys the previous instance, and a
 * missing prefab leaves nothing shown.
 */
using UnityEngine;

public class HitReactionUI : MonoBehaviour {
    public PlayerInfo player;
    public GameObject good;
    public GameObject bad;
    public GameObject perfect;
    public Vector3 delta;

    GameObject previous;

    public void Good() {
        if (previous) {
            Destroy(previous);
        }

        if (good) {
            Vector3 position = player.comboIndicator.target.position;
            position += delta;
            previous = (GameObject)Instantiate(good, position, Quaternion.identity);
        }
    }

    public void Bad() {
        if (previous) {
            Destroy(previous);
        }

        if (bad) {
            previous = (GameObject)Instantiate(bad, player.comboIndicator.target.position + delta, Quaternion.identity);
        }
    }

    public void Perfect() {
        if (previous) {
            Destroy(previous);
        }

        if (perfect) {
            previous = (GameObject)Instantiate(perfect, player.comboIndicator.target.position + delta, Quaternion.identity);
        }
    }
}
