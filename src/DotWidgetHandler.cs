using UnityEngine;

/// <summary>
/// One page dot under the level list.
/// </summary>
public class DotWidgetHandler : MonoBehaviour, IWidget {
	public void SetData(Vector3 position){
		transform.localPosition = position;
	}
}
