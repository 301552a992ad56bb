// Stand-in for NGUI's UIPanel, UIDraggablePanel and UIDragPanelContents: a clip window and the content's position in it.
using UnityEngine;

public class UIPanel : MonoBehaviour {
	// Clip window in the panel's space (NGUI's clipRange); a zero size means no clipping.
	public Vector2 clipCenter;
	public Vector2 clipSize;

	public void Refresh(){
	}
}

public class UIDraggablePanel : MonoBehaviour {
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public Vector2 relativePositionOnReset = Vector2.zero;

	public bool shouldMoveHorizontally {
		get {
			var p = GetComponent<UIPanel>();
			Vector3 min, max;
			NGUITools.WidgetBounds(transform, out min, out max);
			return p != null && p.clipSize.x > 0 && max.x - min.x > p.clipSize.x;
		}
	}

	public void ResetPosition(){
		SpringToRelative(relativePositionOnReset.x, relativePositionOnReset.y);
	}

	// Moves the panel (at once) so the clip window sits at x (0 left .. 1 right), y (0 top .. 1 bottom) of the content.
	public void SpringToRelative(float x, float y){
		var p = GetComponent<UIPanel>();
		if (p == null || p.clipSize.x <= 0 || p.clipSize.y <= 0) return;
		Vector3 min, max;
		NGUITools.WidgetBounds(transform, out min, out max);
		Vector2 c = p.clipCenter, s = p.clipSize;
		var d = new Vector2(min.x + s.x / 2 + x * (max.x - min.x - s.x) - c.x, max.y - s.y / 2 - y * (max.y - min.y - s.y) - c.y);
		transform.localPosition -= (Vector3)d;
		p.clipCenter = c + d;
	}
}

public class UIDragPanelContents : MonoBehaviour {
}
