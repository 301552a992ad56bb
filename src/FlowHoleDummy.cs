using UnityEngine;

/// <summary>
/// Holds a reference to a FlowHole; it has no behaviour of its own.
/// </summary>
public class FlowHoleDummy : MonoBehaviour
{
	public FlowHole flowHole;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
