/*
 * Shows a combo count by spawning a numbered object that replaces the previous one and expires
 * after showTime, plus an optional effect at effectPoint.
 */
using UnityEngine;

public class ComboCountUI : MonoBehaviour {

    public float showTime = 0.35f;
    public GameObject comboNumber;
    public Transform effectPoint;

    GameObject effect;
    GameObject previous;
    
    // Awake, not Start, so a first Show that activates the object already has the effect.
	void Awake () {
        previous = null;
        effect = GlobalEffectBank.instance.effectComboCount;
	}
	
	public void Show (int comboCount) {
        gameObject.SetActive(true);
        if (comboNumber)
        {
            if (previous)
            {
                // Removes the still-visible previous number so two counts never overlap.
                Destroy(previous);
            }

            previous = (GameObject)Instantiate(comboNumber, transform.position, transform.rotation);

            DigitCounter digitCounter = previous.GetComponent<DigitCounter>();
            if (digitCounter)
            {
                digitCounter.SetNumber(comboCount);
            }
            Destroy(previous, showTime);
        }

        if (effect)
        {
            Vector3 effectPointPos = effectPoint.position;
            // The effect's z is fixed at 200, whatever depth effectPoint has.
            effectPointPos.z = 200;
            Instantiate(effect, effectPointPos, Quaternion.identity);
        }
        
    }
}
