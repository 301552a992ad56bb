// Stand-in for Unity's Transform: local position, scale and Euler angles, world values through parents (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 pos, scale = Vector3.one, euler;
		internal Transform() { }

		// keeps the local values; activation follows the new parent
		public Transform parent {
			get { return parent_; }
			// Unlike Unity, whose parent setter keeps the world position by recomputing the local
			// values, this stub leaves them unchanged, so the object moves with its new parent.
			set {
				if (ReferenceEquals(parent_, value)) return;
				parent_?.children.Remove(this);
				parent_ = value;
				parent_?.children.Add(this);
				Engine.Refresh(gameObject);
			}
		}
		public Transform root { get { var t = this; while (!(t.parent_ is null)) t = t.parent_; return t; } }
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 localPosition { get { return pos; } set { pos = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public Vector3 localEulerAngles { get { return Norm(euler); } set { euler = value; } }
		public Vector3 position {
			get { return parent_ is null ? pos : parent_.TransformPoint(pos); }
			set { pos = parent_ is null ? value : parent_.InverseTransformPoint(value); }
		}
		public Vector3 lossyScale { get { var s = scale; for (var p = parent_; !(p is null); p = p.parent_) s = Vector3.Scale(s, p.scale); return s; } }

		static float Norm(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
		static Vector3 Norm(Vector3 e) => new Vector3(Norm(e.x), Norm(e.y), Norm(e.z));

		// scale, then rotation about z, then position, up through the parents
		public Vector3 TransformPoint(Vector3 p) {
			// Only the z Euler angle is applied, unlike Unity, which rotates by all three axes; x
			// and y angles have no effect on points here.
			double a = euler.z * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			double x = p.x * scale.x, y = p.y * scale.y;
			var v = new Vector3((float)(x * c - y * s) + pos.x, (float)(x * s + y * c) + pos.y, p.z * scale.z + pos.z);
			return parent_ is null ? v : parent_.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (!(parent_ is null)) p = parent_.InverseTransformPoint(p);
			double a = -euler.z * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			double x = p.x - pos.x, y = p.y - pos.y;
			return new Vector3(Div(x * c - y * s, scale.x), Div(x * s + y * c, scale.y), Div(p.z - pos.z, scale.z));
		}
		static float Div(double a, float b) => b == 0 ? 0 : (float)(a / b);

		// direct children by name, including inactive ones; "a/b" walks down, ".." up, a leading "/" starts at a scene root
		public Transform Find(string name) {
			Transform t = this;
			var parts = name.Split('/');
			int i = 0;
			if (name.StartsWith("/")) {
				var g = Engine.objects.Find(o => o.transform.parent_ is null && !o.isAsset && o.name == parts[1]);
				if (g is null) return null;
				t = g.transform;
				i = 2;
			}
			for (; i < parts.Length; i++) {
				if (parts[i] == "..") t = t.parent_;
				else if (parts[i].Length > 0) t = t.children.Find(c => c.name == parts[i]);
				if (t is null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
	}
}
