// Stand-in for Unity's Time, Input, KeyCode and Touch; the host sets them each frame (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		// real time follows the host's steps, so runs are repeatable
		internal static void Advance(float dt) {
			realtimeSinceStartup += dt;
			deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public enum TouchPhase { }

	public struct Touch
	{
		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public float deltaTime { get; }
		public TouchPhase phase { get; }
	}

	public enum KeyCode { Escape = 27, H = 104 }

	// The mouse stands for the one finger; there are no touches.
	public static class Input
	{
		static bool held, was;
		internal static bool nextHeld;
		internal static Vector3 nextMouse;
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		internal static void Advance() {
			was = held;
			held = nextHeld;
			mousePosition = nextMouse;
			up = down;
			up.ExceptWith(pressed);
			down = new HashSet<KeyCode>(pressed);
			pressed.Clear();
		}

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !was;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && was;
		// a pressed key is down for one frame and up the next
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
	}
}
