using UnityEngine;

/// <summary>
/// Base of the helpers that are there from the start and need no scene to work.
/// </summary>
public class AutoActivator : MonoBehaviour {
}
