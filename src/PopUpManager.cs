/*
 * Holds references to a yes/no and an OK pop-up; it has no logic of its own.
 */
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
	public SimplePopUp yesNo;
	public SimplePopUp ok;

	void Start()
	{
	}

	void Update()
	{

	}
}
