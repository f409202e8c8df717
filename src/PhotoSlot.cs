/*
 * Shows one character's photo: all photos are deactivated, then the one at the type's GetIndex
 * position is activated; NONE leaves all hidden, and each call is logged.
 */
using UnityEngine;

public class PhotoSlot : MonoBehaviour
{

	public GameObject[] photos;
	
	void Start(){
		enabled = false;
	}

	public void ShowPlayerPhoto(GlobalDictionary.CharacterType playerType)
	{
		Debug.Log(" ShowPlayerPhoto : "+playerType);
		int i = 0;
		int length = photos.Length;

		for (; i < length; i++) {
			photos [i].SetActive (false);
		}
		if (playerType != GlobalDictionary.CharacterType.NONE) {
			photos[GlobalDictionary.GetIndex(playerType)].SetActive (true);
		}
	}
}
