using UnityEngine;


public class HUIOnOffSwitch : HUIButton
{
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		// Runs after base.Start, so the off feedback sound is cleared for this switch; the on sound
		// is the one its owner gives it.
		clickOffSound = null;
		isToggle = true;
	}
}
