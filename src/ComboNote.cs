/*
 * Fills a note's combo mesh over the last frames before its state's impact frame, then keeps it
 * shown until the following note lights up.
 */
using UnityEngine;

// Touch Note
public class ComboNote : MonoBehaviour
{
	public InputManager.InputState input;
    public TransformSwitch comboOn = null;				// Combo On Mesh

    public ComboState associcated = null;
	public bool isOn;
	public int showOnFrame;						// start frame

	public ComboNote next = null;

	void Start()
	{
		isOn = false;
	}

	void Update()
	{
		if(associcated)
		{
			if (associcated.enabled && showOnFrame <= associcated.currentFrame && associcated.currentFrame <= associcated.impactFrame)
			{
				// Show & Spin
				int totalFrame = associcated.impactFrame - showOnFrame;
				// Guards the division when showOnFrame equals impactFrame.
				if (totalFrame <= 0)
					totalFrame = 1;

				float percentage = (float)(associcated.currentFrame - showOnFrame) / (float)totalFrame;

				comboOn.Set(percentage);
				isOn = true;
			}
			else if (isOn) 
			{
				if(!comboOn.isOn)
					comboOn.Show();
				
				if( (next) && (next.isOn) )
				{
					comboOn.Off();
					isOn = false;
				}
			}
		}
	}

	public void SetAssociatedState(ComboState state)
	{
		associcated = state;
		
		// Starts six frames before impact but never before the state's start. For example,
		// impactFrame 10 and startFrame 0 give 4, and at frame 7 the fill is 3/6 = 0.5.
		showOnFrame = associcated.impactFrame - 6;
		if(showOnFrame <= associcated.startFrame)
			showOnFrame = associcated.startFrame;

	}
}
