/*
 * Provides three camera helpers. The first mirrors a camera left to right. The second copies
 * another camera's settings every frame. The third interpolates position, rotation, field of view,
 * depth and viewport between two cameras.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class CameraFlipFor1P2P : MonoBehaviour {
	public bool flipNow;
	
	void Start() {
		flipNow = false;
	}

	void LateUpdate() {
		if( flipNow ) {
			flipNow = false;
			Flip();
		}
	}
	
	/// <summary>
	/// Negates the local x position and the yaw, so calling it twice restores the original
	/// placement.
	/// </summary>
	public void Flip() {
		Vector3 pos = transform.localPosition;
		pos.x = -pos.x;
		transform.localPosition = pos;
		
		Vector3 euler = transform.localRotation.eulerAngles;
		transform.localRotation = Quaternion.Euler(euler.x, -euler.y, euler.z);
	}
} 

[ExecuteInEditMode]
public class CameraSynch : MonoBehaviour {
	public Camera targetCamera;
	
	void Start() {
		StartCoroutine( SynchLoop() );
	}
	
	/// <summary>
	/// Yields first, so each copy happens one frame later and then repeats every frame.
	/// </summary>
	IEnumerator SynchLoop() {
		while(true) {
			yield return null;

			if( targetCamera ) {
				camera.fieldOfView = targetCamera.fieldOfView;
				camera.rect = targetCamera.rect;
				transform.rotation = targetCamera.transform.rotation;
				transform.position = targetCamera.transform.position;
				camera.enabled = targetCamera.enabled;
			}
		}
	}
} 
public class CameraWork : MonoBehaviour
{
	/// <summary>
	/// Unity's Lerp functions clamp phase, so values outside 0 to 1 stop at the end cameras.
	/// </summary>
	public static void Lerp( Camera source, Camera from, Camera to, float phase ) {
		source.transform.position = Vector3.Lerp( from.transform.position, to.transform.position, phase );
		source.transform.rotation = Quaternion.Lerp( from.transform.rotation, to.transform.rotation, phase );
		source.fieldOfView = Mathf.Lerp( from.fieldOfView, to.fieldOfView, phase );
		source.depth = Mathf.Lerp( from.depth, to.depth, phase );
		source.rect = RectLerp( from.rect, to.rect, phase );
	}
	
	/// <summary>
	/// Clamps phase and each component to 0 to 1, then shrinks width or height to keep the rect
	/// inside the viewport: x 0.8 with width 0.5 becomes width 0.2.
	/// </summary>
	public static Rect RectLerp( Rect from, Rect to, float phase ) {
		Rect result = from;
		phase = Mathf.Clamp(phase, 0.0f, 1.0f);
		float dest = to.x - from.x;
		result.x = Mathf.Clamp( from.x + (dest * phase), 0.0f, 1.0f );
		dest = to.y - from.y;
		result.y = Mathf.Clamp( from.y + (dest * phase), 0.0f, 1.0f );
		dest = to.width - from.width;
		result.width = Mathf.Clamp( from.width + (dest * phase), 0.0f, 1.0f );
		dest = to.height - from.height;
		result.height = Mathf.Clamp( from.height + (dest * phase), 0.0f, 1.0f );
		if((result.x + result.width) > 1.0f) result.width = 1.0f - result.x;
		if((result.y + result.height) > 1.0f) result.height = 1.0f - result.y;
		return result;
	}
}
