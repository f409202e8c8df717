using UnityEngine;
using System.Collections;

/// <summary>
/// Moves its transform between an off pose and an on pose over speed seconds. isOn as set in the
/// inspector is the starting pose.
/// </summary>
public class TransformSwitch : MonoBehaviour {
	public Vector3 offPosition;
	public Vector3 onPosition;
	public Vector3 offScale = Vector3.one;
	public Vector3 onScale = Vector3.one;
	public float speed = 0.3f;		// Seconds a switch takes
	public bool isOn = false;
	public bool isSwitching = false;

	float phase;					// 0 is the off pose, 1 the on pose

	void Awake() {
		phase = isOn ? 1.0f : 0.0f;
		Apply();
	}

	void Update() {
		if( !isSwitching )	return;
		float target = isOn ? 1.0f : 0.0f;
		phase = ( speed > 0.0f ) ? Mathf.MoveTowards( phase, target, Time.deltaTime / speed ) : target;
		Apply();
		if( phase == target )	isSwitching = false;
	}

	public void On() {
		isOn = true;
		isSwitching = true;
	}

	public void Off() {
		isOn = false;
		isSwitching = true;
	}

	/// <summary>
	/// Puts it on at once.
	/// </summary>
	public void Show() {
		Set( 1.0f );
	}

	/// <summary>
	/// Puts it at a phase between off (0) and on (1) at once; it counts as on only at 1.
	/// </summary>
	public void Set( float value ) {
		isSwitching = false;
		phase = Mathf.Clamp01( value );
		isOn = ( phase >= 1.0f );
		Apply();
	}

	void Apply() {
		transform.localPosition = Vector3.Lerp( offPosition, onPosition, phase );
		transform.localScale = Vector3.Lerp( offScale, onScale, phase );
	}
}
