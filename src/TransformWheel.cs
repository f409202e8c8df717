using UnityEngine;
using System.Collections;

/// <summary>
/// Lays transforms out round a wheel. phase is counted in slots: phase n puts transform 0 n slots
/// round from the front, and currentIndex is phase rounded. It runs to targetIndex while
/// havingTarget; otherwise, let go (not grab and not slip), it settles on the nearest slot.
/// clickSound plays each time currentIndex changes. currentIndex is not wrapped; callers wrap it
/// by transforms.Length.
/// </summary>
public class TransformWheel : MonoBehaviour {
	public Transform[] transforms;
	public float radius = 1.0f;
	public Vector3 axis = Vector3.down;		// With down, a growing phase turns the front slot to +x
	public float settleSpeed = 4.0f;		// Slots per second when settling
	public AudioClip clickSound;

	public int currentIndex;
	public int targetIndex;
	public bool havingTarget;
	public bool grab;						// Held by input, which moves phase itself
	public bool slip;						// Coasting after a fling; no settling yet
	public float phase;
	public float phaseSpeed;				// Slots per second, measured each frame
	public float previousPhase;

	void Update() {
		// A target wins over grab and slip, which input leaves as they were while it steers.
		if( havingTarget || ( !grab && !slip ) ) {
			float target = havingTarget ? targetIndex : Mathf.Round( phase );
			phase = Mathf.MoveTowards( phase, target, settleSpeed * Time.deltaTime );
		}
		if( Time.deltaTime > 0.0f )	phaseSpeed = ( phase - previousPhase ) / Time.deltaTime;
		previousPhase = phase;

		int index = Mathf.RoundToInt( phase );
		if( index != currentIndex ) {
			currentIndex = index;
			PlayClick();
		}
		UpdateTransforms();
	}

	/// <summary>
	/// Jumps straight to a slot without sound.
	/// </summary>
	public void SetIndex( int index ) {
		currentIndex = index;
		targetIndex = index;
		phase = index;
		previousPhase = phase;
		phaseSpeed = 0.0f;
		UpdateTransforms();
	}

	public void UpdateTransforms() {
		if( transforms == null || transforms.Length == 0 )	return;
		float step = 360.0f / transforms.Length;
		for( int i = 0; i < transforms.Length; i++ ) {
			if( transforms[i] )
				transforms[i].localPosition = Quaternion.AngleAxis( ( i + phase ) * step, axis ) * ( Vector3.back * radius );
		}
	}

	void PlayClick() {
		if( !clickSound || !GUIRoot.instance )	return;
		AudioSource sfx = GUIRoot.instance.GetUISFXAudio();
		if( sfx )	sfx.PlayOneShot( clickSound );
	}
}
