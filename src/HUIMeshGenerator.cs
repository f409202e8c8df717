using UnityEngine;
using System.Collections;

/// <summary>
/// Marks the object AtlasMaker builds GUI meshes on; it holds no logic of its own.
/// </summary>
public class HUIMeshGenerator : MonoBehaviour {
}
