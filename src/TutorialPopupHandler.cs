/*
 * Runs the tutorial popup. DoDataExchange loads Data.Const.defaultLevelTable into puzzleCtrl and
 * fades the background in from transparent black, while a coroutine blinks the touch text. The
 * play button closes the popup once the puzzle is complete and otherwise asks puzzleCtrl for a
 * hint.
 */
using UnityEngine;
using System.Collections;

public class TutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[HideInInspector]
	[SerializeField]
	private tk2dTextMesh Form_textTouch;

	[HideInInspector]
	[SerializeField]
	private tk2dSprite Form_btnPuzzlePlay;

	public void DoDataExchange() {
		var level = Data.Const.defaultLevelTable;
			
		// With no default level, nothing is loaded and the background is not faded.
		if(level == null)
			return;
		
		puzzleCtrl.LoadLevel(level);
		
		iTween.ColorFrom(bg, new Color(0,0,0,0), 0.5f);
	}


	void Start() {
		StartCoroutine(CoBlinkTextTouch(0.5f));
	}

	private IEnumerator CoBlinkTextTouch(float delay) {
		WaitForSeconds wait = new WaitForSeconds(delay);
		while(true){
			// The text toggles on each pass and waits twice when it has just been made visible, so
			// with a 0.5 s delay it shows for 1 s and hides for 0.5 s.
			Form_textTouch.renderer.enabled = !Form_textTouch.renderer.enabled;
			yield return wait;
			if(Form_textTouch.renderer.enabled)
				yield return wait;
		}
	}

	void OnClick_Form_btnPuzzlePlay() {
		if(puzzleCtrl.IsComplete())
			Scene.ClosePopup();
		else {
			puzzleCtrl.ProcessHint();
		}
	}

	public void OnEnterPopup() {
		Scene.ShowOverlay("PopupTopMenu", true, true);
	}
	
	public void OnLeavePopup() {
		Scene.ShowOverlay("PopupTopMenu", false, true);
	}

	public PuzzleCtrl puzzleCtrl;

	[HideInInspector]
	[SerializeField]
	private GameObject bg;
}
