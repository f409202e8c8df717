/*
 * Holds a switch tip and a width; Start and Update do nothing.
 */
using UnityEngine;

public class HUISlideSwitch : MonoBehaviour {

	public TransformSwitch tip;
	public float width = 50.0f;
	
	void Start () {
		
	}
	
	void Update () {
		    
	}
}
