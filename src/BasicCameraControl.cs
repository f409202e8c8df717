/*
 * Turns two-finger gestures into eased camera motion: a swipe rotates this object and a change in
 * finger distance zooms myCamera's field of view. Both targets are offsets from the rotation and
 * field of view captured while no gesture runs, and each frame moves toward them by Lerp at
 * Time.deltaTime * damp.
 */
using UnityEngine;

public class BasicCameraControl : MonoBehaviour {

	public Camera myCamera;
	GestureInput myInput;
	public float zoomFactor = 10.0f;
	public float rotateFactor = 10.0f;
	public float swipeTwoFingerTolerence = 0.8f;
	public float damp = 5.0f;
	Vector3 localPositionBuffer;
	Vector3 rotation;
	float fovBuffer;

	// Use this for initialization
	void Start () {
		myInput = (GestureInput)InputManager.instance;
	}

	// Update is called once per frame
	void Update () {

		if (myInput.multiTouch == 2 && myInput.twoFingerStartDistance < swipeTwoFingerTolerence) {
			
			Vector3 euler = rotation;
			float swipeX = myInput.current.x - myInput.start.x;
			float swipeY = myInput.current.y - myInput.start.y;

			euler.y += swipeX * rotateFactor;
			euler.x -= swipeY * rotateFactor;

			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(euler),Time.deltaTime * damp);

		} else {
			rotation = transform.rotation.eulerAngles;
		}	

		if (myInput.twoFingerMode) {
						
			float zDistance = myInput.twoFingerDistance - myInput.twoFingerStartDistance;
			// Spreading the fingers 0.5 further apart with zoomFactor 10 from a buffered 60 gives
			// a target of 55, clamped to 1..360.
			myCamera.fieldOfView = Mathf.Lerp(myCamera.fieldOfView, Mathf.Clamp(fovBuffer - (zDistance * zoomFactor), 1.0f, 360.0f), Time.deltaTime * damp);
				
		} else {
			fovBuffer = myCamera.fieldOfView;
		}
	}
}
