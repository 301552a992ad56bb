// Stand-in for Unity's Camera, orthographic only (the engine is not available here; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float? _aspect;
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// width over height of the viewport unless set
		public float aspect { get { return _aspect ?? pixelWidth / pixelHeight; } set { _aspect = value; } }
		public void ResetAspect() { _aspect = null; }
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float pixelWidth => pixelRect.width;
		public float pixelHeight => pixelRect.height;

		// the first enabled camera tagged MainCamera on an active object
		public static Camera main {
			get {
				foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
					foreach (var c in g.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}
		public static Camera mainCamera => main;
		public static Camera[] allCameras {
			get {
				var l = new List<Camera>();
				foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled) l.Add(c);
				return l.ToArray();
			}
		}

		// world units per pixel: orthographicSize spans half the viewport height (and aspect times that its half width)
		float UnitsX => orthographicSize * aspect / (pixelWidth / 2);
		float UnitsY => orthographicSize / (pixelHeight / 2);
		Vector2 Centre { get { var r = pixelRect; return new Vector2(r.x + r.width / 2, r.y + r.height / 2); } }

		// position.z is the distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			var c = Centre;
			return transform.position + new Vector3((position.x - c.x) * UnitsX, (position.y - c.y) * UnitsY, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			var c = Centre;
			var d = position - transform.position;
			return new Vector3(c.x + d.x / UnitsX, c.y + d.y / UnitsY, d.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			var r = pixelRect;
			return ScreenToWorldPoint(new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 position) {
			var r = pixelRect;
			var s = WorldToScreenPoint(position);
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		// from the point in the camera's plane, straight ahead along +z
		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
	}
}
