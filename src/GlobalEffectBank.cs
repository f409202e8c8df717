using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton holding the shared effect prefabs, kept across scenes. It runs no per-frame logic, so
/// it is disabled.
/// </summary>
public class GlobalEffectBank : MonoBehaviour
{
	public static GlobalEffectBank instance;

	public GameObject effectBallSpawn;
	public GameObject effectComboCount;
	public GameObject[] effectBallCombo;
	public GameObject effectBallFly;
	public GameObject effectBallFeverShoot;
	public GameObject effectBallFeverFly;
	public GameObject effectBallCrash;
	public GameObject effectBallCounter;
	public GameObject effectBallCharacterHit;
	public GameObject effectCharacterDefense;
	public GameObject effectCharacterHitFever;
	public GameObject effectCharacterFeverNormal;
	public GameObject effectAlienShield;
	public GameObject effectGalaxyShield;
	public GameObject effectAlienShieldHit;
	public GameObject effectGalaxyShieldHit;
	public GameObject effectAlienShieldFail;
	public GameObject effectGalaxyShieldFail;
	public GameObject effectSuperPose;
	public GameObject effectBackgroundFeverStart;
	public GameObject effectBackgroundFeverNormal;

	void Awake(){
		if (instance == null) {
			instance = this;			
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);			
		}
		// This runs for the copy that is being destroyed as well; it only stops Update calls.
		enabled = false;
	}

	/// <summary>
	/// Creates each prefab once and destroys it in the same frame, so the first real use does not
	/// stall on loading.
	/// </summary>
	public void PreLoadEffect(){
		GameObject[] effects = {
			effectBallSpawn, effectComboCount, effectBallFly, effectBallFeverShoot, effectBallFeverFly,
			effectBallCrash, effectBallCounter, effectBallCharacterHit, effectCharacterDefense,
			effectCharacterHitFever, effectCharacterFeverNormal, effectAlienShield, effectGalaxyShield,
			effectAlienShieldHit, effectGalaxyShieldHit, effectAlienShieldFail, effectGalaxyShieldFail,
			effectSuperPose, effectBackgroundFeverStart, effectBackgroundFeverNormal
		};
		foreach (GameObject effect in effects) {
			PreLoad (effect);
		}
		if (effectBallCombo != null) {
			foreach (GameObject effect in effectBallCombo) {
				PreLoad (effect);
			}
		}
	}

	void PreLoad(GameObject effect){
		if (effect) {
			Destroy (Instantiate (effect, Vector3.zero, Quaternion.identity));
		}
	}
}
