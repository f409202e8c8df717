/*
 * Moves two player camera viewports between split, left-only and right-only layouts. SetSplit
 * records the new state, picks target rects and starts UpdateSplit, which lerps each camera's
 * viewport from where it was toward its target and pauses while the game is not running. Each call
 * bumps transactionID, so an earlier transition coroutine quits at its next running step and only
 * the newest one moves the cameras. A viewport that shrinks to almost nothing has its camera
 * switched off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplitViewControl : MonoBehaviour
{

    ///////////////////////////////////////////////////////////////////////////
    public enum SplitState
    { 
        SHOW_BOTH = 0,
        SHOW_LEFT = 1,
        SHOW_RIGHT = 2,
        /// <summary>
        /// NONE has no case in SetSplit, so the targets of the previous layout stay and the cameras
        /// still animate toward them.
        /// </summary>
        NONE = 3
    };


    public SplitState state;
    public Rect leftHalf;
    public Rect rightHalf;
    public Rect leftDisappear;
    public Rect rightDisappear;
    public Rect fullScreen;

    private SplitState previousState;
    private Rect leftTargetRect;
    private Rect rightTargetRect;
    private float phase;

    /// <summary>
    /// Identifies the newest transition; an UpdateSplit holding any other value quits.
    /// </summary>
    private int transactionID;

    private GameManager gameManager;


    void Start()
    {
        // FixedUpdate, which applies outside edits to state, runs only after something enables the
        // component again.
        enabled = false;

        previousState = state;
        phase = 2;
        transactionID = 0;

        gameManager = GameManager.instance;
    }
    

    void FixedUpdate()
    {
        if (state != previousState)
        {
            // Changes made to state outside SetSplit animate at speed 1, about one second.
            SetSplit(state, 1.0f);
            previousState = state;
        }
    }

    IEnumerator UpdateSplit(int id, float speed)
    {
        phase = 0;

        CameraControl leftPlayerCamera = CameraManager.instance.leftPlayerCamera;
        CameraControl rightPlayerCamera = CameraManager.instance.rightPlayerCamera;

        if (leftPlayerCamera && rightPlayerCamera)
        {
            // The rects at the start are the lerp origin, so an interrupted transition continues
            // from where the cameras stand.
            Rect leftOriginalRect = leftPlayerCamera.cameraBody.rect;
            Rect rightOriginalRect = rightPlayerCamera.cameraBody.rect;

			while(phase < 1.0f) 
            {
                // While paused, phase does not advance and the id is not checked until the game
                // runs again.
                if (!gameManager.IsRunning())
                {
                    yield return null;
                    continue;
                }

                if (id != transactionID)
                    yield break;

				// At speed 1 the phase reaches 1 after one second of running frames.
				phase += speed * Time.deltaTime;
				if(phase > 1.0f) 
					phase = 1.0f;

                Rect tmpRect = CameraWork.RectLerp(leftOriginalRect, leftTargetRect, phase);
                // Below 0.01 of the screen width or height the camera is disabled instead, which
                // is how the disappear rects hide it.
                if (tmpRect.width > 0.01f && tmpRect.height > 0.01f)
                {
                    leftPlayerCamera.cameraBody.enabled = true;
                    leftPlayerCamera.cameraBody.rect = tmpRect;
                }
                else
                {
                    leftPlayerCamera.cameraBody.enabled = false;
                }

                tmpRect = CameraWork.RectLerp(rightOriginalRect, rightTargetRect, phase);
                if (tmpRect.width > 0.01f && tmpRect.height > 0.01f)
                {
                    rightPlayerCamera.cameraBody.enabled = true;
                    rightPlayerCamera.cameraBody.rect = tmpRect; 
                }
                else
                {
                    rightPlayerCamera.cameraBody.enabled = false;
                }
 

                yield return null;
            }
        }

    }


	public void SetSplit(SplitState newState, float speed) 
	{
        // Asking for the same state again does nothing, so the running transition is not
        // restarted.
        if (newState == previousState)
            return;


        state = newState;
		previousState = newState;

        transactionID++; 

		switch(newState) 
		{
			case SplitState.SHOW_BOTH:
				ShowBoth();
				break;
			case SplitState.SHOW_LEFT:
				ShowLeft();
				break;
			case SplitState.SHOW_RIGHT:
				ShowRight();
				break;
		}

        StartCoroutine(UpdateSplit(transactionID, speed));
    }

	private void ShowBoth() 
	{
		leftTargetRect = leftHalf;
		rightTargetRect = rightHalf;
    }

	private void ShowLeft() 
	{
		leftTargetRect = fullScreen;
		rightTargetRect = rightDisappear;
    }

	private void ShowRight() 
	{
		leftTargetRect = leftDisappear;
		rightTargetRect = fullScreen;
    }

}
