/*
 * Lays out a number as a row of digit prefabs under a new Anchor child, one prefab per decimal
 * character. In the editor, Update redraws whenever countForDebug changes; in play mode it
 * disables itself, and only SetNumber calls redraw.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class DigitCounter : MonoBehaviour {
	
	public GameObject[] digit;

	public GameObject anchor;

	public float space = 1.0f;

	public bool leftAlign = true;

	public int countForDebug = 0;

	private int previousCount;

	void Awake()
	{
		countForDebug = 0;
		previousCount = -1;
	}

	void Update () {
		if(Application.isPlaying)
		{
			this.enabled = false;
			return;
		}
		if(digit.Length == 10 && countForDebug != previousCount)
		{
			SetNumber(countForDebug);
		}
	}
	
	public void SetNumber(int value)
	{
		if(previousCount == value)
		{
			return;
		}
		countForDebug = value;
		previousCount = value;

		string valueString = value.ToString();
		char[] digitChar = valueString.ToCharArray();
		Vector3 position = this.transform.position;
		
		if(anchor != null)
		{
			if(!Application.isPlaying)
			{
				GameObject.DestroyImmediate(anchor);
			}
			else
			{
				GameObject.Destroy(anchor);
			}
		}
		
		anchor = new GameObject("Anchor");
		anchor.transform.parent = this.transform;

		float totalSize = 0.0f;
		
		// Each digit advances x by half its scale times space before and after placement. Example:
		// 42 with unit-width prefabs and space 1 puts digits at +0.5 and +1.5, totalSize 2.
		for(int i=0, n=digitChar.Length; i<n ; i++)
		{
			int disitInt = digitChar[i] - '0';
			
			// Characters outside 0–9, such as the minus sign of a negative value, are skipped.
			if(disitInt>=0 && disitInt < digit.Length)
			{
				float size = digit[disitInt].transform.localScale.x * 0.5f * space;
				
				position.x += size;
				totalSize += size;
				
				GameObject newDigit = (GameObject)GameObject.Instantiate(digit[disitInt], position, this.transform.rotation);
	
				size = newDigit.transform.localScale.x * 0.5f * space;
				
				position.x += size;
				totalSize += size;
				
				newDigit.transform.parent = anchor.transform;
			}
		}

		if(!leftAlign)
		{
			Vector3 anchorPos = anchor.transform.position;
			// Right alignment shifts the whole row left by its width, so the row ends at this
			// object's position.
			anchorPos.x -= totalSize;
			anchor.transform.position = anchorPos;
		}
	}
}
