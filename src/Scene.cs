using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;

/// <summary>
/// Screen flow. Every scene and popup is a top-level root named after it, inactive while hidden,
/// with its handler on the root and its camera on the child "cam"; the overlays are children of
/// "5.UIOverlay". One scene shows at a time, popups stack over it.
/// </summary>
public static class Scene {
	static string _current;
	static GameObject _shown;
	static List<string> _history = new List<string>();
	static List<KeyValuePair<GameObject, Action>> _popups = new List<KeyValuePair<GameObject, Action>>();
	static int _curtain;

	/// <summary>
	/// Goes to sceneName and remembers the current scene for Back. With a time the screen fades out
	/// for time seconds, the scenes switch, and it fades in again for time seconds.
	/// </summary>
	public static void ChangeTo(string sceneName, float time = 0){
		if (null != _current)
			_history.Add(_current);
		Go(sceneName, time, false);
	}

	/// <summary>
	/// Goes to the scene before; false when there is none.
	/// </summary>
	public static bool Back(float time = 0){
		if (0 == _history.Count)
			return false;
		string sceneName = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		Go(sceneName, time, true);
		return true;
	}

	public static void ClearHistory(){
		_history.Clear();
	}

	/// <summary>
	/// True while a scene change fades.
	/// </summary>
	public static bool IsCurtain(){
		return _curtain > 0;
	}

	/// <summary>
	/// The scene shown, or being faded to.
	/// </summary>
	public static string CurrentSceneName(){
		return _current;
	}

	static void Go(string sceneName, float time, bool back){
		_current = sceneName;
		if (time <= 0) {
			Switch(sceneName, back);
			return;
		}
		_curtain++;
		GUISceneFader.FadeOut(time, 1f);
		TaskManager.DoSecondsAfter(() => {
			GUISceneFader.FadeIn(time);
			TaskManager.DoSecondsAfter(() => _curtain--, time);
			Switch(sceneName, back);
		}, time);
	}

	static void Switch(string sceneName, bool back){
		GameObject last = _shown;
		if (null != last) {
			((IGameScene)last.GetComponent(typeof(IGameScene))).OnLeaveScene();
			last.SetActive(false);
			// left while a popup covered it, it gets its camera back
			FindCameraForObject(last).enabled = true;
		}
		_shown = FindRoot(sceneName);
		_shown.SetActive(true);
		((IHandlerBase)_shown.GetComponent(typeof(IHandlerBase))).DoDataExchange();
		((IGameScene)_shown.GetComponent(typeof(IGameScene))).OnEnterScene(last);
		// A scene shown again reloads what it plays.
		if (back)
			_shown.SendMessage("OnMsgLoadLevel", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Opens popupName over the scene (and over open popups); onClose runs after it is closed.
	/// </summary>
	public static void ShowPopup(string popupName, Action onClose = null){
		GameObject popup = FindRoot(popupName);
		// The screen under a popup takes no touches: its camera is off until the popup closes.
		FindCameraForObject(Top()).enabled = false;
		_popups.Add(new KeyValuePair<GameObject, Action>(popup, onClose));
		popup.SetActive(true);
		((IHandlerBase)popup.GetComponent(typeof(IHandlerBase))).DoDataExchange();
		((IPopupWnd)popup.GetComponent(typeof(IPopupWnd))).OnEnterPopup();
	}

	/// <summary>
	/// Closes the top popup, if any.
	/// </summary>
	public static void ClosePopup(){
		if (0 == _popups.Count)
			return;
		KeyValuePair<GameObject, Action> top = _popups[_popups.Count - 1];
		_popups.RemoveAt(_popups.Count - 1);
		((IPopupWnd)top.Key.GetComponent(typeof(IPopupWnd))).OnLeavePopup();
		top.Key.SetActive(false);
		FindCameraForObject(Top()).enabled = true;
		if (null != top.Value)
			top.Value();
	}

	public static bool IsPopupOpen(){
		return _popups.Count > 0;
	}

	/// <summary>
	/// Shows or hides the overlay name. Shown, it gets the camera of the scene, or with overPopup
	/// that of the top popup. Hidden, it stays active, so it still takes messages, on the layer
	/// Ignore Raycast (2), which no camera draws and no tap hits.
	/// </summary>
	public static void ShowOverlay(string name, bool show = true, bool overPopup = false){
		GameObject overlay = FindInChildren(FindRoot("5.UIOverlay"), name);
		IUIOverlay handler = (IUIOverlay)overlay.GetComponent(typeof(IUIOverlay));
		overlay.SetActive(true);
		foreach (Transform t in overlay.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = show ? 0 : 2;
		if (show) {
			GameObject under = overPopup ? Top() : _shown;
			handler.OnEnterUIOverlay(FindCameraForObject(under));
		} else {
			handler.OnLeaveUIOverlay();
		}
	}

	/// <summary>
	/// The top-level ancestor of obj (obj itself when it has no parent).
	/// </summary>
	public static GameObject FindSceneRoot(GameObject obj){
		return obj.transform.root.gameObject;
	}

	/// <summary>
	/// The first object named name below parent, at any depth, active or not.
	/// </summary>
	public static GameObject FindInChildren(GameObject parent, string name){
		foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
			if (t.name == name)
				return t.gameObject;
		return null;
	}

	/// <summary>
	/// The camera of the scene or popup that obj belongs to.
	/// </summary>
	public static Camera FindCameraForObject(GameObject obj){
		return FindSceneRoot(obj).transform.Find("cam").GetComponent<Camera>();
	}

	/// <summary>
	/// The top popup, else the scene.
	/// </summary>
	static GameObject Top(){
		return _popups.Count > 0 ? _popups[_popups.Count - 1].Key : _shown;
	}

	static GameObject FindRoot(string name){
		foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
			if (null == go.transform.parent && go.name == name)
				return go;
		return null;
	}
}
