/*
 * Instantiates count − 1 splitBridge markers as children of target, evenly dividing its world
 * width.
 */
using UnityEngine;


public class FeverGuageSplit : MonoBehaviour
{

	public GameObject splitBridge;
	public HUISetUV target;
	public float xOffset = -10;
	public float zOffset = -10;


	public void SplitInto(int count)
	{
		int remainSplitCount = count - 1;
		float width = target.transform.lossyScale.x;

		Debug.Log("FeverGuageSplit : width = "+width);

		// Example: width 12, count 4 and xOffset -10 give offsets -13, -10 and -7 from target's
		// position, unrotated.
		float xPos = -width/2 + xOffset;
		float interval = width/count;

		Vector3 localPos = new Vector3(xPos, 0, zOffset);

		for(int i=0; i<remainSplitCount;i++)
		{
			localPos.x += interval;

			GameObject child = (GameObject)GameObject.Instantiate(splitBridge,
			          target.transform.position+localPos,
			          target.transform.rotation);
			child.transform.parent = target.transform;
		}

	}
}
