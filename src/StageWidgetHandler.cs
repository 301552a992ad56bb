/*
 * Draws one button in a level grid. SetData stores a Data.Level, and DoDataExchange shows either
 * the 1-based level number or a lock, a check or star icon for a best result, a solution mark, and
 * a tint chosen by board width. Button down and up events, subscribed in Start, switch the colors
 * to a pressed look and back. A click on an unlocked level reaches LevelSceneHandler.OnClick_stage
 * on the scene root. Level 0 counts as unlocked for display, pressing and clicking.
 */
using UnityEngine;

public class StageWidgetHandler : MonoBehaviour, IHandlerBase, IWidget {

	public Data.Level data;

	[HideInInspector]
	[SerializeField]
	tk2dSprite locked;
	[HideInInspector]
	[SerializeField]
	PlaneRoundSpotObject roundQuad;
	[HideInInspector]
	[SerializeField]
	private PlaneMeshObject backQuad;
	[HideInInspector]
	[SerializeField]
	private tk2dTextMesh textLevel;
	[HideInInspector]
	[SerializeField]
	private tk2dSprite icon;

	[HideInInspector]
	[SerializeField]
	private tk2dSprite solution;

	void Start() {
		gameObject.GetComponent<tk2dButton>().ButtonDownEvent += OnMsgButtonDown;
		gameObject.GetComponent<tk2dButton>().ButtonUpEvent += OnMsgButtonUp;
	}

	#region implemented abstract members of IWidget

	public void SetData(Data.Level _data) {
		data = _data;
		DoDataExchange();
	}

	#endregion

	#region implemented abstract members of IHandlerBase

	public void DoDataExchange() {
		// num is 0-based, so num 3 is shown as "4".
		textLevel.text = (data.num+1).ToString();
		textLevel.Commit();
		if(data.num == 0) {
			locked.gameObject.renderer.enabled = false;
			textLevel.gameObject.renderer.enabled = true;
		}
		else {
			locked.gameObject.renderer.enabled = data.record.locked;
			textLevel.gameObject.renderer.enabled = !data.record.locked;
		}
		
		if(data.record.best > 0) {
			icon.gameObject.renderer.enabled = true;
			string iconImgName = null;
			// A best above the level's flow count shows the check, and a best from 1 to
			// flows.Length shows the star; with 5 flows, best 5 gives a star and best 6 gives a
			// check.
			if(data.record.best == 0 || data.record.best > data.flows.Length)
				iconImgName = "icon_check";
			else
				iconImgName = "icon_star";
			if(icon.spriteName != iconImgName) {
				icon.spriteName = iconImgName;
			}
		}
		else {
			icon.gameObject.renderer.enabled = false;
		}

		solution.renderer.enabled = data.record.solution;

		// Widths of 5 and above pick FlowColors[width - 5], and narrower boards clamp to index 0;
		// width 7 uses FlowColors[2], so the table must be long enough for the widest board.
		var index = data.width - 5;
		if(index < 0) index = 0;
		var color = Data.Const.FlowColors[index];
		roundQuad.color = color;

		Transform sceneRoot = Scene.FindSceneRoot(transform.parent.gameObject).GetComponent<Transform>();
		gameObject.GetComponent<tk2dButton>().viewCamera = sceneRoot.GetComponentInChildren<Camera>();
	}	
	#endregion
	
	private void OnClick_Self() {
		// Clicking level 0 also clears its stored locked flag, not only how it is displayed.
		if(data.num == 0)
			data.record.locked = false;
		if(data.record.locked)
			return;

		Scene.FindSceneRoot(transform.parent.gameObject).GetComponent<LevelSceneHandler>().OnClick_stage(this);
	}

	private void OnMsgButtonDown(tk2dButton button) {
		if(data.record.locked && data.num != 0)
			return;

		roundQuad.color = Color.white;
		backQuad.color = Color.white;
		textLevel.color = Color.black;
		textLevel.Commit();
    }
	private void OnMsgButtonUp(tk2dButton button) {
		var index = data.width - 5;
		if(index < 0) index = 0;
		var color = Data.Const.FlowColors[index];
		roundQuad.color = color;
		// Releasing restores the width color; Color.black / 2f halves every channel, alpha
		// included, giving black at 0.5 alpha for the back.
		backQuad.color = Color.black / 2f;
		textLevel.color = Color.white;
		textLevel.Commit();
    }
}
