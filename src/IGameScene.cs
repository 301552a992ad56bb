using UnityEngine;

/// <summary>
/// Scene root handler; Scene calls it when the scene is shown (with the root left) and left.
/// </summary>
public interface IGameScene {
	void OnEnterScene(GameObject lastScene);
	void OnLeaveScene();
}
