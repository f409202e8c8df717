/*
 * Animates a guide marker between start and end poses in step with a ComboState, passing every
 * call on to an optional twin guide. StartComboGuide records the state and its time to impact and
 * enables Update. Update sets the phase from the state's clock, or loops a one-second cycle when
 * that duration is zero or below, and it stops and hides the object once the state is disabled.
 * Awake captures the start and end poses once.
 */
using UnityEngine;

public class ComboGuideNote : MonoBehaviour
{
    public ComboGuideNote twinGuide;

    public Transform target;
    public Transform start;
    public Transform end;

	// Use this for initialization
	void Awake () {
        associatedState = null;
        durationToImpact = 0;
        // Missing references are only logged; Awake still goes on to read them below.
        if (!target)
        {
            Debug.LogError("ComboGuideNote : target is null.");
        }
        if (!start)
        {
            Debug.LogError("ComboGuideNote : start is null.");
        }
        if (!end)
        {
            Debug.LogError("ComboGuideNote : end is null.");
        }

        startPosition = start.localPosition;
        startRotation = start.localRotation;
        startSize = start.localScale;
        endPosition = end.localPosition;
        endRotation = end.localRotation;
        endSize = end.localScale;

        // Starts disabled, so Update runs only after StartComboGuide.
        this.enabled = false;
	}

    void Update()
    {
        if (associatedState.enabled)
        {
            if (durationToImpact > 0)
            {
                // For example, currentTime 0.25 with a duration of 0.5 gives phase 0.5; the clamp
                // holds the end pose after impact.
                float phase = Mathf.Clamp(associatedState.currentTime / durationToImpact, 0, 1);
                SetPhase(phase);
            }
            else
            {
                // With no usable duration, the phase climbs one unit per second, shows the end
                // pose once it passes 1, then starts over.
                repeatPhase += Time.deltaTime;
                if (repeatPhase > 1)
                {
                    SetPhase(1);
                    repeatPhase = 0;
                }
                else
                {
                    SetPhase(repeatPhase);
                }
            }
        }
        else
        {
            StopComboGuide();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Phase 0 is the start pose and 1 is the end pose; the twin is moved to the same phase.
    /// </summary>
    void SetPhase(float phase)
    {
        if (twinGuide)
        {
            twinGuide.SetPhase(phase);
        }

        target.localPosition = Vector3.Lerp(startPosition, endPosition, phase);
        target.localScale = Vector3.Lerp(startSize, endSize, phase);
        target.localRotation = Quaternion.Lerp(startRotation, endRotation, phase);
    }

    public void StartComboGuide(ComboState state)
    {
        if (twinGuide)
        {
            twinGuide.StartComboGuide(state);
        }
        associatedState = state;
        // Time from animation start to impact; if impact comes before the start, the end is used
        // instead.
        durationToImpact = associatedState.impactTime - associatedState.animationStartTime;
        if (durationToImpact < 0)
        {
            durationToImpact = associatedState.animationEndTime - associatedState.animationStartTime;
        }
        repeatPhase = 0;
        this.enabled = true;
    }

    public void StopComboGuide()
    {
        if (twinGuide)
        {
            twinGuide.StopComboGuide();
        }
        associatedState = null;
        this.enabled = false;
    }

    void OnEnable()
    {
        // Enabling or disabling this guide shows or hides the twin's object with it.
        if (twinGuide)
        {
            twinGuide.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (twinGuide)
        {
            twinGuide.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Null and zero while no guide is running; both are set by StartComboGuide.
    /// </summary>
    private ComboState associatedState;
    private float durationToImpact;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Vector3 startSize;
    private Vector3 endPosition;
    private Quaternion endRotation;
    private Vector3 endSize;
    private float repeatPhase;
}
