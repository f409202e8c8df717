/*
 * Freezes this object's Animation at a chosen time of its default clip and samples it, so that
 * frame's pose is written onto the transforms.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationPose : MonoBehaviour 
{
	public float time;

	// Use this for initialization
	void Start () 
	{
	
	}

	public void SetPose(float time)
	{
		this.time = time;

		string clipName = animation.clip.name;
		AnimationState clipState = animation[clipName];
		animation.Play(clipName);
		clipState.speed = 0.0f;
		clipState.time = time;
	
		animation.Sample();
		animation.Stop();
	}
}
