/*
 * Drives a horizontal bar by sliding a mesh texture's offset. Offset x is 1 - guage, so guage 0.25
 * shifts the texture by 0.75. An optional second target trails the gauge: UpdateGuage eases it
 * toward guage every updatePeriod seconds, while SetAndUpdate moves both targets at once.
 */
using UnityEngine;
using System.Collections;


//-----------------------------------------------------------------------------
// Class definition
//-----------------------------------------------------------------------------

// !NOTE : Using Plane Mesh
public class HUIGuageHorizontal : MonoBehaviour
{
	
	public Transform guageTarget;
	public Transform guageSmoothTarget;

	[Range(0f, 1f)]
	public float guage = 1f;
	public float speed = 5f;
	public float updatePeriod = 0.05f;

	private float otiginalX;
	public float previousGuage;

	// Use this for initialization
	void Start ()
	{
		guage = Mathf.Clamp(guage, 0f, 1f);

		previousGuage = guage;
		Vector2 guageOffset = new Vector2(1f - guage, 0f);
		guageTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);

		if(guageSmoothTarget)
		{
			guageOffset.x = 1f - previousGuage;
			guageSmoothTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);
		}

		StartCoroutine(UpdateGuage());
	}


	public void SetAndUpdate(float value) {
		guage = Mathf.Clamp(value, 0f, 1f);
		
		previousGuage = guage;
		Vector2 guageOffset = new Vector2(1f - guage, 0f);
		guageTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);
		
		if(guageSmoothTarget)
		{
			guageOffset.x = 1f - previousGuage;
			guageSmoothTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);
		}
	}

	IEnumerator UpdateGuage()
	{
		// Disabling the component ends this loop at its next wake-up.
		while(enabled)
		{
			if(guage != previousGuage)
			{
				guage = Mathf.Clamp(guage, 0f, 1f);
				// Each step closes updatePeriod·speed of the gap, 0.25 with the defaults. Going
				// from 1 toward 0 it reads 0.75, then 0.5625, and so on. Since Lerp clamps, a
				// product of 1 or more lands at once.
				previousGuage = Mathf.Lerp(previousGuage, guage, updatePeriod * speed);
				Vector2 guageOffset = new Vector2(1f - guage, 0f);
				guageTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);

				if(guageSmoothTarget)
				{
					guageOffset.x = 1f - previousGuage;
					guageSmoothTarget.renderer.material.SetTextureOffset("_MainTex", guageOffset);
				}
			}
			yield return new WaitForSeconds(updatePeriod);
		}
	}



}
