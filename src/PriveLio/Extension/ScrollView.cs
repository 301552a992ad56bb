using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.Extension {
	/// <summary>
	/// List that scrolls in steps. A drag that starts on its collider moves itemRoot along the line
	/// of the stops (items); the release moves on to the next stop. The scene handler on the root
	/// gets OnMsgScrollBegin(gameObject) on the press and OnMsgScrollEnd(gameObject) on the release.
	/// Compare ScrollWindow2, which stops by a cell size.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class ScrollView : MonoBehaviour {
		public GameObject itemRoot;

		/// <summary>
		/// Stops: objects under itemRoot. At stop i, items[i] is where items[0] is at stop 0.
		/// </summary>
		public List<GameObject> items = new List<GameObject>();

		/// <summary>
		/// World distance the finger moves before the list follows.
		/// </summary>
		public float margin = 0.3f;

		/// <summary>
		/// True until a drag passes margin; taps on the items check it so a scroll does not click.
		/// </summary>
		[NonSerialized]
		public bool marginLock = true;

		Vector3 _initPosition;
		Vector3 _dragPosition;
		bool _dragging;
		int _index;

		void Awake(){
			_initPosition = itemRoot.transform.localPosition;
		}

		void OnEnable(){
			InputManager.onMouseDown += OnPress;
			InputManager.onMouseDrag += OnDrag;
			InputManager.onMouseUp += OnRelease;
		}

		void OnDisable(){
			InputManager.onMouseDown -= OnPress;
			InputManager.onMouseDrag -= OnDrag;
			InputManager.onMouseUp -= OnRelease;
		}

		public int GetScrollIndex(){
			return _index;
		}

		/// <summary>
		/// Moves to stop index (clamped) in time seconds, or at once for 0.
		/// </summary>
		public void SetScrollIndex(int index, float time){
			if (0 == items.Count) return;
			_index = Mathf.Clamp(index, 0, items.Count - 1);
			Vector3 target = _initPosition + Stop(_index);
			iTween.Stop(itemRoot);
			if (time > 0f) {
				Hashtable args = new Hashtable();
				args.Add("position", target);
				args.Add("time", time);
				args.Add("islocal", true);
				iTween.MoveTo(itemRoot, args);
			} else {
				itemRoot.transform.localPosition = target;
			}
		}

		// Where itemRoot sits, from its start, at stop i.
		Vector3 Stop(int i){
			return items[0].transform.localPosition - items[i].transform.localPosition;
		}

		Vector3 WorldPoint(Vector3 mousePosition){
			Vector3 p = Scene.FindCameraForObject(gameObject).ScreenToWorldPoint(mousePosition);
			p.z = 0f;
			return p;
		}

		void OnPress(Vector3 mousePosition){
			marginLock = true;
			RaycastHit hit;
			Ray ray = Scene.FindCameraForObject(gameObject).ScreenPointToRay(mousePosition);
			if (!Physics.Raycast(ray, out hit) || hit.collider != collider) return;
			iTween.Stop(itemRoot);
			_dragging = true;
			_dragPosition = WorldPoint(mousePosition);
			Scene.FindSceneRoot(gameObject).SendMessage("OnMsgScrollBegin", gameObject);
		}

		void OnDrag(Vector3 mousePosition){
			if (!_dragging || items.Count < 2) return;
			Vector3 xy = WorldPoint(mousePosition);
			if (marginLock && (xy - _dragPosition).magnitude < margin) return;
			marginLock = false;
			// The list follows the finger along the line from the first stop to the last.
			Vector3 line = Stop(items.Count - 1);
			Vector3 offset = itemRoot.transform.localPosition - _initPosition + xy - _dragPosition;
			float along = Mathf.Clamp(Vector3.Dot(offset, line.normalized), 0f, line.magnitude);
			itemRoot.transform.localPosition = _initPosition + line.normalized * along;
			_dragPosition = xy;
		}

		void OnRelease(Vector3 mousePosition){
			if (!_dragging) return;
			_dragging = false;
			if (!marginLock) {
				// The nearest stop; still the one the drag began at, the next one the drag went to.
				Vector3 offset = itemRoot.transform.localPosition - _initPosition;
				int index = 0;
				for (int i = 1; i < items.Count; i++)
					if ((Stop(i) - offset).sqrMagnitude < (Stop(index) - offset).sqrMagnitude)
						index = i;
				Vector3 moved = offset - Stop(_index);
				if (index == _index && index + 1 < items.Count && Vector3.Dot(Stop(index + 1) - Stop(index), moved) > 0f)
					index++;
				else if (index == _index && index > 0 && Vector3.Dot(Stop(index - 1) - Stop(index), moved) > 0f)
					index--;
				SetScrollIndex(index, 0.3f);
			}
			Scene.FindSceneRoot(gameObject).SendMessage("OnMsgScrollEnd", gameObject);
		}
	}
}
