// Stand-in for Unity's Object: names, Destroy, null-on-destroy, Instantiate (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string _name = "";
		internal bool destroyed;

		public Object() { }
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) => o is null || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) {
			if (!Dead(obj)) Engine.doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();

		// live scene objects (not prefab assets) of a type; only active ones unless inactive too
		internal static List<Object> Find(Type type, bool inactive) {
			var list = new List<Object>();
			foreach (var g in Engine.objects) {
				if (g.IsAsset || !(inactive || g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) list.Add(g);
				foreach (var c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		public static Object Instantiate(Object original) => Clone(original, null, default(Quaternion));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

		static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Component oc) {
				var map0 = new Dictionary<Object, Object>();
				CloneTree(oc.gameObject, position, rotation, map0);
				return map0[oc];
			}
			if (!(original is GameObject go)) {
				// Other objects get a shallow copy of every field, private and unserialized ones
				// included, and the copy shares any referenced lists or classes. Unity copies only
				// what it serializes.
				var o = (Object)original.MemberwiseClone();
				o.id = ++nextId;
				o.name = original.name + "(Clone)";
				return o;
			}
			return CloneTree(go, position, rotation, new Dictionary<Object, Object>());
		}

		// Copies the hierarchy, then the components' fields (references inside the copy remapped), then wakes it.
		static GameObject CloneTree(GameObject go, Vector3? position, Quaternion rotation, Dictionary<Object, Object> map) {
			var root = Build(go, null, map);
			foreach (var kv in map)
				if (kv.Key is Component c) CopyComponent(c, (Component)kv.Value, map);
			root.name = go.name + "(Clone)";
			if (position.HasValue) {
				root.transform.position = position.Value;
				var e = root.transform.localEulerAngles;
				// Only the z angle of the rotation is used, as twice atan2(z, w) in degrees, and
				// the clone keeps its own x and y angles. Unity applies the whole rotation. For a
				// 90° turn about z, z = w ≈ 0.707, atan2 gives π/4, and π/4 × 360/π = 90.
				e.z = (float)(Math.Atan2(rotation.z, rotation.w) * 360 / Math.PI);
				root.transform.localEulerAngles = e;
			}
			Engine.Refresh(root);
			return root;
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var g = new GameObject(src.name, true) { self = src.self, layer = src.layer, tag = src.tag };
			map[src] = g;
			map[src.transform] = g.transform;
			if (!(parent is null)) { g.transform.parent_ = parent; parent.children.Add(g.transform); }
			foreach (var c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject_ = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (var ch in src.transform.children)
				if (!ch.gameObject.destroyed) Build(ch.gameObject, g.transform, map);
			return g;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Engine components copy their whole state; scripts copy what Unity serializes.
		static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map) {
			for (var t = s.GetType(); t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(Fields)) {
					if (engine) { if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(d, Remap(f.GetValue(s), map)); }
					else if (Serialized(f)) f.SetValue(d, CopyValue(f.GetValue(s), f.FieldType, map, 0));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map) => v is Object o && map.TryGetValue(o, out var r) ? r : v;

		static bool Serialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType);

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool Serializable(Type t) {
			// Every value type counts as serializable here, so a struct without [Serializable] is
			// copied whole, private fields too. Unity serializes only [Serializable] custom
			// structs, so such a field would keep its default in the copy.
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Unity's serialized copy: by value, nulls of strings/arrays/lists/classes come back empty, depth-limited.
		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth) {
			if (typeof(Object).IsAssignableFrom(t)) return Remap(v, map);
			if (t.IsValueType) return v;
			if (t == typeof(string)) return v ?? "";
			if (t.IsArray) {
				var e = t.GetElementType();
				var a = v as Array;
				var n = Array.CreateInstance(e, a?.Length ?? 0);
				for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
				return n;
			}
			if (IsList(t)) {
				var e = t.GetGenericArguments()[0];
				var n = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (var x in (IList)v) n.Add(CopyValue(x, e, map, depth + 1));
				return n;
			}
			if (depth > 7) return null;
			var o = Activator.CreateInstance(t, true);
			if (v != null)
				for (var b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (var f in b.GetFields(Fields))
						if (Serialized(f)) f.SetValue(o, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return o;
		}
	}
}
