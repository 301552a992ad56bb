// Stand-in for Unity's Camera, orthographic only (the engine is not available here; nothing is drawn).

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);

		// width over height of the viewport
		public float aspect => pixelWidth / pixelHeight;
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
		// from the point in the camera's plane, straight ahead along +z
		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
	}
}
