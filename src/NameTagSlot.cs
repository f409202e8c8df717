/*
 * Shows one character's name tag: every tag object is deactivated, then the one at the type's
 * GetIndex position is activated, so NONE leaves all hidden.
 */
using UnityEngine;

public class NameTagSlot : MonoBehaviour
{

	public GameObject[] nameTags;

	void Start(){
		enabled = false;
	}

	public void ShowName(GlobalDictionary.CharacterType playerType)
	{
		int i = 0;
		int length = nameTags.Length;

		for (; i < length; i++) {
			nameTags [i].SetActive (false);
		}
		if (playerType != GlobalDictionary.CharacterType.NONE) {
			nameTags[GlobalDictionary.GetIndex(playerType)].SetActive (true);
		}
	}
}
