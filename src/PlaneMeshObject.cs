using UnityEngine;

/// <summary>
/// Flat coloured quad (cell backgrounds, board edges); only its colour is kept.
/// </summary>
public class PlaneMeshObject : MonoBehaviour {
	public Color color = Color.white;
}
