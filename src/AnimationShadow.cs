/*
 * Leaves a trail of afterimages. A coroutine clones targetSource at this object's position and
 * rotation. When synchAnimation is set and a clip is present, it copies the current clip and its
 * time onto the clone through AnimationPose. Each clone is parented under Dump.instance when one
 * exists and is destroyed after showLifeTime. The loop runs for duration, counted in period steps,
 * or forever while alwaysShadow is set.
 */
using UnityEngine;
using System.Collections;

public class AnimationShadow : MonoBehaviour {

	public GameObject targetSource;

	public float period = 0.016f;

	public float duration = 1.0f;

	public float showLifeTime = 0.08f;

	public bool synchAnimation = true;

	public bool alwaysShadow;

	private float runningTime;
	private string animationName;
	private AnimationPose pose;


	void Start () 
	{
		if(!targetSource)
		{
			Debug.LogError("AnimationShadow : targetSource is null.");
		}
	}

	void OnEnable()
	{
		if(alwaysShadow)
		{
			StartShadow();
		}
	}

	public void StartShadow()
	{
		StartCoroutine(GenerateShadow());
	}

	IEnumerator GenerateShadow()
	{
		runningTime = 0.0f;

		// Example: duration 1 and period 0.016 give about 63 clones, because runningTime grows
		// before each one; WaitForSeconds waits at least a frame, so the real span can exceed
		// duration.
		while(runningTime <= duration || alwaysShadow )
		{
			runningTime += period;

			GameObject newShadow = (GameObject)GameObject.Instantiate(targetSource, 
			                                                          this.transform.position, 
			                                                          this.transform.rotation);

			DestroyAfter newDestroyAfter = newShadow.GetComponent<DestroyAfter>();

			if(newDestroyAfter)
			{
				newDestroyAfter.timeToLive = this.showLifeTime;
				// The clone's own timer is switched off; the Destroy call below ends its life
				// instead.
				newDestroyAfter.enabled = false;
			}

			if(synchAnimation)
			{
				pose = newShadow.GetComponent<AnimationPose>();

				if(this.animation.clip)
				{
					animationName = this.animation.clip.name;

					if(!pose.animation[animationName])
					{
						pose.animation.AddClip(this.animation.clip, animationName);
					}

					pose.animation.clip = pose.animation[animationName].clip;

					if(pose && this.animation.clip)
					{
						pose.SetPose(this.animation[animationName].time);
					}
				}
			}

			if(Dump.instance != null)
			{
				newShadow.transform.parent = Dump.instance.transform;
			}
			Destroy(newShadow, this.showLifeTime);

			yield return new WaitForSeconds(period);
		}
	}
}
