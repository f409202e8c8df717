using UnityEngine;


public class HUIOnOffSwitch : HUIButton
{
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		// Runs after base.Start, so the on/off feedback sounds are cleared for this switch.
		clickOffSound = null;
		clickOnSound = null;
		isToggle = true;
	}
}
