// Stand-in for the Unity player itself: the host builds the scene and drives frames and input through this (the engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		public static bool QuitRequested { get; set; }

		// Resources.Load(path) gives it from now on
		public static void RegisterPrefab(string path, GameObject prefab) {
			MakeAsset(prefab);
			Resources.prefabs[path] = prefab;
		}

		// out of the scene for good: no messages, not found; Instantiate gives live, active copies
		public static void MakeAsset(GameObject go) {
			go.isAsset = true;
			go.self = true;
			Engine.Refresh(go);
		}

		// one frame: Start, Update, coroutines, Invoke, LateUpdate, OnGUI, then due Destroy calls
		public static void Step(float deltaTime) => Engine.Step(deltaTime);

		// seen by Input from the next frame on
		public static void SetMouse(Vector3 screenPos, bool buttonDown) {
			Input.nextMouse = screenPos;
			Input.nextHeld = buttonDown;
		}
		public static void PressKey(KeyCode key) => Input.pressed.Add(key);
		public static void PressGuiButton(string label) => GUILayout.pending = label;
	}
}
