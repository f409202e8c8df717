using UnityEngine;
using System.Collections;

/// <summary>
/// Marks a GUI mesh whose UVs are set up in the scene; callers use only its transform.
/// </summary>
public class HUISetUV : MonoBehaviour {
}
