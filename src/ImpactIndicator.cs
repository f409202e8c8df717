/*
 * Plays its default clip as a progress marker for a combo state's impact. SynchState restarts the
 * clip, then a coroutine sets its normalized time to the state's currentTime over impactTime minus
 * animationStartTime, so 0.1 of 0.4 s gives 0.25. It does this until the state is disabled or time
 * runs out; a span of 0 or less shows the end at once.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class ImpactIndicator : MonoBehaviour {
    AnimationState animationState;
    public float speed;

	void Awake () {
        // Caches the state of the default clip; the component stays disabled, since the coroutine
        // does the work.
        animationState = animation[animation.clip.name];
        enabled = false;
	}
	
    public void SynchState(ComboState relatedState) {
        animation.Stop();
        animation.Play();
        animation.Sample();

        StartCoroutine(SynchTiming(relatedState));
    }

    IEnumerator SynchTiming(ComboState relatedState) {
        float totalTime = relatedState.impactTime - relatedState.animationStartTime;

        if (totalTime > 0) {
            while (relatedState.enabled) {
                float timeRemain = totalTime - relatedState.currentTime;
                if (timeRemain <= 0) {
                    animationState.normalizedTime = 1;
                    break;
                }
                animationState.normalizedTime = relatedState.currentTime / totalTime;
                yield return null;
            }
        } else {
            animationState.normalizedTime = 1;
        }
    }
}
