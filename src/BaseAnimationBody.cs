/*
 * Holds a character's ball, foot, arm, centre and renderer references.
 */
using UnityEngine;


public class BaseAnimationBody : MonoBehaviour
{
	public Transform ball;
	public Transform kickFoot;
	public Transform shieldArm;
	public Transform center;
	public Renderer bodyRenderer;
	public Renderer headRenderer;
}
