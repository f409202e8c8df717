/*
 * Drives a three-faced guide disk that shows the input a combo step needs: the chosen face rises
 * from below into place, and the disk turns about Y between faces. FixedUpdate owns the motion. It
 * moves a rise phase between 0 and 1 and passes it to SetHeight, and only while that phase sits at
 * exactly 1 does it ease currentAngle toward targetAngle. Show, Hide, HideAndReshow, RotateTo and
 * SetRotation only set the target, the flags and the base position that FixedUpdate then follows.
 * Show has to run before Hide or HideAndReshow, since those read the face it picks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComboGuideTextControl : MonoBehaviour 
{
	public float moveUpAndDownDistance = 0.5f;
	public float guideDiskSpinSpeed = 10f;
	public float guideComesUpSpeed = 5f;

	public Transform showTouch = null;
	public Transform showSlideUp = null;
	public Transform showSlideDown = null;

	public Transform spinRoot = null;
	/// <summary>
	/// Base position of the current face; SetHeight lowers the face from here and leaves it exactly
	/// here once the phase reaches 1.
	/// </summary>
	private Vector3 originalPosition;
	private Vector3 newPosition;

	private Transform upAndDownTarget = null;

	void Start()
	{
		originalPosition = spinRoot.position;
        phase = 0;

        isShowing = false;
        isHiding = false;
		targetAngle = 0;
	}

	// ShowTouch	0
	// ShowSlideuUp	120
	// ShowSlideDown 240
	private bool isShowing;
	private float phase;
	private float rotationPhase;
	private float currentAngle;
	private float departureAngle;
	private float targetAngle;
	private bool isHiding;
	private bool isHideAndReshowed;
	private bool isRotated;
	private bool isRotating;

	void FixedUpdate()
	{
		// While the disk spins the phase is frozen, so the face holds its height until the spin
		// ends.
		if(!isRotating) 
		{
	        if (isShowing && !isHiding)
			{
	            phase += Time.fixedDeltaTime * guideComesUpSpeed;
		        if (phase > 1)
			        phase = 1;
	        }
			else
			{
	            // Falling also serves HideAndReshow: isHiding drops the phase to 0 even though
	            // isShowing stays true, and clearing isHiding at 0 lets the next steps raise it
	            // again.
	            phase -= Time.fixedDeltaTime * guideComesUpSpeed;
		        if (phase < 0)
		        {
			        phase = 0;
			        isHiding = false;
		        }
	        }
		}

        SetHeight(phase);

		// The exact comparison works because the rising branch clamps phase to exactly 1.
		if(phase == 1.0f) 
		{
			if(isRotating) 
			{
				// The easing t - 0.2·sin(2πt) is slow at both ends: t 0.25 gives 0.05 and t 0.75
				// gives 0.95. A spin from 0 to 240 passes through 120 because the angles are
				// lerped as plain numbers.
				rotationPhase += Time.fixedDeltaTime * guideDiskSpinSpeed;
				if(rotationPhase >= 1.0f) {
					isRotating = false;
					currentAngle = targetAngle;
				} else {
					 // SPIN
					currentAngle = Mathf.Lerp(departureAngle, targetAngle, rotationPhase -0.2f*Mathf.Sin(rotationPhase*2.0f*Mathf.PI));
				}
				spinRoot.rotation = Quaternion.Euler( 0f, currentAngle, 0f );
			}
			else 
			{
				// A new target seen while at rest starts a spin from the present angle; its first
				// step runs on the next fixed update.
				if(currentAngle != targetAngle) 
				{
					isRotating = true;
					departureAngle = currentAngle;
					rotationPhase = 0f;
				}
			}
		}
	}


	// Rotate Disk (Not Show)
	public void RotateTo( InputManager.InputState state )
	{
		// Changes the target face and angle. FixedUpdate spins to it once the phase is at 1, and
		// the base position is left as it was.
		switch (state)
        {
            case InputManager.InputState.UP:
				RotateToSlideUp();
		        upAndDownTarget = showSlideUp;
                break;
            case InputManager.InputState.TOUCH:
				RotateToTouch();	
		        upAndDownTarget = showTouch;
                break;
            case InputManager.InputState.DOWN:
				RotateToSlideDown();
		        upAndDownTarget = showSlideDown;
                break;
		}

	}

    public void Show(InputManager.InputState state)
    {
		// The face moved so far goes back to its base first, so a lowered face is never taken as
		// a base below.
		if (upAndDownTarget)
			upAndDownTarget.position = originalPosition;
		switch (state)
        {
            case InputManager.InputState.UP:
				RotateToSlideUp();
		        upAndDownTarget = showSlideUp;
                break;
            case InputManager.InputState.TOUCH:
				RotateToTouch();	
		        upAndDownTarget = showTouch;
                break;
            case InputManager.InputState.DOWN:
				RotateToSlideDown();
		        upAndDownTarget = showSlideDown;
                break;
        }

        // Show snaps straight to the face with no spin, unlike RotateTo.
        currentAngle = targetAngle;
		spinRoot.rotation = Quaternion.Euler( 0f, currentAngle, 0f );

        isShowing = true;
        // The chosen face's current position becomes the base that SetHeight lowers it from.
        originalPosition = upAndDownTarget.position;
    }

	// Disk Change
	public void SetRotation(InputManager.InputState state)
	{
		// Snaps the disk to the state's angle at once and leaves the face that moves up and down
		// unchanged.
		switch (state)
        {
            case InputManager.InputState.UP:
				targetAngle = 120f;
                break;
            case InputManager.InputState.TOUCH:
				targetAngle = 0f;
                break;
            case InputManager.InputState.DOWN:
				targetAngle = 240f;
                break;
		}

        currentAngle = targetAngle;
        spinRoot.rotation = Quaternion.Euler(0f, currentAngle, 0f);
	}

    public void Hide()
    {
        isShowing = false;
        isHiding = true;

		// Records where the face now stands as the base the hide motion lowers from.
		originalPosition = upAndDownTarget.position;
	}
	
	public void HideAndReshow()
	{
        isHiding = true;

		originalPosition = upAndDownTarget.position;
	}
//rotate
	void RotateToTouch()
	{
		targetAngle = 0f;
	}
	
    void RotateToSlideUp()
	{
		targetAngle = 120f;
	}
	
    void RotateToSlideDown()
    {
        targetAngle = 240f;
	}
	
    IEnumerator MoveUpAndDown()
	{
        yield return null;
	}

    /// <summary>
    /// The offset is moveUpAndDownDistance times -cos(phase·π/2). With a distance of 0.5, phase 0
    /// lowers the face by 0.5, phase 0.5 by about 0.35, and phase 1 leaves it at the base.
    /// </summary>
    void SetHeight(float phase)
    {
        if (upAndDownTarget)
        {
			newPosition = originalPosition;
			if(phase < 1f)
				newPosition.y += moveUpAndDownDistance * Mathf.Clamp( -Mathf.Cos( phase * Mathf.PI*0.5f ), -1f, 0f );
			upAndDownTarget.position = newPosition;
        }
    }

}
