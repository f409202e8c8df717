/*
 * Poses a body animation, and optionally a ball animation, at a single chosen frame, in edit mode
 * as well as play mode. Each Update makes sure the clip is registered and recomputes maxFrame from
 * the clip length and GlobalDictionary.frameInterval. It then places the clip either by the
 * progression slider or by the frame number, samples that pose and stops, so the objects stay
 * frozen rather than playing. increaseFrame and decreaseFrame act as one-shot inspector buttons
 * that also switch the slider off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimationFrameViewer : MonoBehaviour {
	
	public Animation body;
	public Animation ball;
	public AnimationClip bodyAnimationClip;
	public AnimationClip ballAnimationClip;
	public bool updateAnimation;
	public int maxFrame;
	public bool useProgressionBar;
	[Range( 0.0f, 1.0f )]
	public float progression;
	public bool increaseFrame;
	public bool decreaseFrame;
	public int frame;
	
	void Start() {
		if( body && bodyAnimationClip ) {
			body.AddClip( bodyAnimationClip, "bodyAnimation" );
		}
		if( ball != null ) {
		    ball.AddClip( ballAnimationClip, "ballAnimation" );
		}

		if( body && bodyAnimationClip ) {
			maxFrame = Mathf.CeilToInt(body[ "bodyAnimation" ].length / GlobalDictionary.frameInterval );
		}
	}

	void Update() {
		// With no body assigned, falls back to the Animation component on this object.
		if( body == null && animation != null ) {
			body = animation;
		}

		if( bodyAnimationClip == null || body == null ) {
			return;
		}

		// I turned off ball animation until the problem was solved, that is y position doesn't reset after the animation.
		if( updateAnimation ) {
			updateAnimation = false;
			body.AddClip( bodyAnimationClip, "bodyAnimation" );
		}
		if( body.GetClip( "bodyAnimation" ) == null && bodyAnimationClip != null ) {
			body.AddClip( bodyAnimationClip, "bodyAnimation" );
		}
		if( ball != null && ball.GetClip( "ballAnimation" ) == null ) {
		    ball.AddClip( ballAnimationClip, "ballAnimation" );
		}

		// Rounds up, so a 2 s clip at a 0.1 s interval gives 20 frames, indexed 0 to 19.
		maxFrame = Mathf.CeilToInt(body[ "bodyAnimation" ].length / GlobalDictionary.frameInterval );
		
		// Force reset
		body.Play( "bodyAnimation" );
		if( ball != null ) {
			ball.Play( "ballAnimation" );
		}
	    
		if( increaseFrame ) {
			increaseFrame = false;
			useProgressionBar = false;
			frame++;
		}
	    
		if( decreaseFrame ) {
			decreaseFrame = false;
			useProgressionBar = false;
			frame--;
		}
	    
		if( useProgressionBar ) {
			body[ "bodyAnimation" ].normalizedTime = progression;
			if( ball != null ) {
				ball[ "ballAnimation" ].normalizedTime = progression;
			}
			// Truncates the slider's time to a whole frame index.
			frame = (int)(body[ "bodyAnimation" ].time / GlobalDictionary.frameInterval);
		} else {
			// Holds frame at the last index, maxFrame - 1.
			if(frame >= maxFrame) {
				frame = maxFrame - 1;
			}
			body[ "bodyAnimation" ].time = frame * GlobalDictionary.frameInterval;
			if( ball != null ) {
				ball[ "ballAnimation" ].time = frame * GlobalDictionary.frameInterval;
			}
			progression = body[ "bodyAnimation" ].normalizedTime;
		}
		
		// Sample applies the pose at the time just set, and Stop keeps the clip from advancing on
		// its own.
		body.Sample();
		if( ball != null ) {
			ball.Sample();
		}
		body.Stop();
		if( ball != null ) {
			ball.Stop();
		}
	}
} 
