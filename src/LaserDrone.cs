/*
 * Fires short laser bursts from the drone toward the point where its target stood at Start. Every
 * period it raycasts, and only when the first hit is tagged Ground does it spawn a spark, draw the
 * line and start the fade. isCool stays false through the fade and the cooldown, so shots never
 * overlap.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class LaserDrone : MonoBehaviour {
	LineRenderer laserRenderer;
	public Transform target;
	public float laserLifeTime = 0.5f;
	public float startWidth = 0.1f;
	public float endWidth;

	public float coolingTime = 1f;
	public float period = 0.1f;
	bool isCool = true;

	public GameObject laserSparkEffect;
	
	Vector3 targetPosition;
	
	void Start () {
		laserRenderer = GetComponent<LineRenderer>();
		laserRenderer.enabled = false;
		isCool = true;
		transform.LookAt(target.position);
		// The target point is captured once, so later movement of the target is ignored.
		targetPosition = target.position;
		StartCoroutine(RayCheck());
	}

	IEnumerator RayCheck(){
		while(true){
			if(isCool){
				Emit(targetPosition);
			}
			yield return new WaitForSeconds(period);
		}
	}

	/// <summary>
	/// Returns true only when the ray's first hit is Ground. Nothing is drawn when no spark effect
	/// is assigned.
	/// </summary>
	public bool Emit (Vector3 target) {
		if(laserSparkEffect){
			Vector3 dir = target - transform.position;
			dir.Normalize();
			
			Ray r = new Ray(transform.position, dir);
			RaycastHit hit = new RaycastHit();
			
			if(Physics.Raycast(r, out hit)){
				if(hit.collider.CompareTag("Ground")){
					Instantiate(laserSparkEffect, hit.point, Quaternion.identity);
					laserRenderer.enabled = true;
					laserRenderer.SetWidth(0.1f,0.1f);
					laserRenderer.SetPosition(0, transform.position);
					laserRenderer.SetPosition(1, hit.point);
					transform.LookAt(target);
					StartCoroutine(LaserDisappear());
					return true;
				}	
			}
		}
		return false;
	}
	
	IEnumerator LaserDisappear(){
		float phase = 0f;
		isCool = false;
		// phase goes from 0 to 1 over laserLifeTime. With 0.5 s at 60 fps it rises about 0.033 per
		// frame, narrowing the width from startWidth to endWidth. The coolingTime wait follows.
		while(phase <= 1f){
			float newWidth = Mathf.Lerp (startWidth, endWidth, phase);
			phase += Time.deltaTime / laserLifeTime;
			laserRenderer.SetWidth(newWidth, newWidth);
			yield return null;
		}
		laserRenderer.enabled = false;
		yield return new WaitForSeconds (coolingTime);
		isCool = true;

	}
}
