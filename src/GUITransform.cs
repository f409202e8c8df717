/*
 * On start, reparents this object under myParent, zeroes its position, resets its scale and then
 * disables itself.
 */
using UnityEngine;


public class GUITransform : MonoBehaviour
{
	public Transform myParent;

	private void Start()
	{
		transform.parent = myParent;
		transform.position = Vector3.zero;
		transform.localScale = new Vector3(1f,1f,1f);
		this.enabled = false;
	}
}
