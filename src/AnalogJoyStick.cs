/*
 * Holds a stick reading as x, y and strength, each reset to zero at Start.
 */
using UnityEngine;

public class AnalogJoyStick : MonoBehaviour {

	public float x;
	public float y;

	public float strength;

	// Use this for initialization
	protected virtual void Start () 
	{
		x = 0.0f;
		y = 0.0f;
		strength = 0.0f;
	}
}
