// Stand-in for the Unity runtime's player loop and script messaging (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal class Invocation { internal MonoBehaviour owner; internal string name; internal float due, rate; }

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		// messages from Java plugins, delivered at the start of the next frame
		internal static readonly List<Action> posted = new List<Action>();
		internal static int frame;
		static readonly Dictionary<(Type, string), List<MethodInfo>> cache = new Dictionary<(Type, string), List<MethodInfo>>();

		// methods of that name with at most one parameter, at any visibility, most derived first
		internal static List<MethodInfo> Methods(Type t, string name) {
			var key = (t, name);
			if (cache.TryGetValue(key, out var list)) return list;
			list = new List<MethodInfo>();
			for (var b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return cache[key] = list;
		}

		// Lifecycle message or Invoke target: a method without parameters. False when there is none.
		internal static bool Send0(MonoBehaviour b, string name) {
			foreach (var m in Methods(b.GetType(), name))
				if (m.GetParameters().Length == 0) { Call(b, m, null); return true; }
			return false;
		}

		// SendMessage: the value goes to a one-parameter method; one without parameters is called without it.
		internal static bool Send(MonoBehaviour b, string name, object value) {
			var ms = Methods(b.GetType(), name);
			if (ms.Count == 0) return false;
			MethodInfo pick = null;
			foreach (var m in ms) {
				var ps = m.GetParameters();
				if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) { pick = m; break; }
			}
			if (pick == null) pick = ms.Find(m => m.GetParameters().Length == 0);
			if (pick == null) Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": the argument does not match its parameter.");
			else Call(b, pick, pick.GetParameters().Length == 0 ? null : new[] { value });
			return true;
		}

		/// <summary>
		/// Any message or Invoke target that returns an IEnumerator is started as a coroutine.
		/// Unity does this for Start, but it refuses Update as a coroutine.
		/// </summary>
		static void Call(MonoBehaviour b, MethodInfo m, object[] args) {
			try {
				if (m.Invoke(b, args) is IEnumerator e) b.StartCoroutine(e);
			} catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
		}

		// Brings the components of g and its subtree in line with their being live (active in a scene).
		internal static void Refresh(GameObject g) {
			bool now = g.activeInHierarchy && !g.IsAsset && !g.destroyed;
			if (now != g.live) {
				g.live = now;
				foreach (var c in g.components.ToArray()) {
					if (g.live != now) break;
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					if (now) Wake(b); else Sleep(b);
				}
			}
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Wake(MonoBehaviour b) {
			if (!b.awoken) { b.awoken = true; Send0(b, "Awake"); }
			if (b.enabled && !b.enableSent && b.gameObject.live && !b.destroyed) { b.enableSent = true; Send0(b, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour b) {
			if (b.enableSent) { b.enableSent = false; Send0(b, "OnDisable"); }
			StopCoroutines(b, null, true);
		}

		internal static void EnabledChanged(MonoBehaviour b) {
			if (!b.gameObject.live || !b.awoken || b.destroyed) return;
			if (b.enabled && !b.enableSent) { b.enableSent = true; Send0(b, "OnEnable"); }
			else if (!b.enabled && b.enableSent) { b.enableSent = false; Send0(b, "OnDisable"); }
		}

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.live;

		internal static List<MonoBehaviour> Behaviours() {
			var list = new List<MonoBehaviour>();
			foreach (var g in objects)
				if (g.live) foreach (var c in g.components) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		/// <summary>
		/// FixedUpdate is never sent, and OnGUI comes once per frame. Unity sends FixedUpdate on
		/// its fixed timestep and OnGUI at least twice each frame, once for layout and once for
		/// repaint.
		/// </summary>
		internal static void Step(float dt) {
			frame++;
			Time.Advance(dt);
			Input.Advance();
			GUILayout.pressed = GUILayout.pending;
			GUILayout.pending = null;
			var messages = posted.ToArray();
			posted.Clear();
			foreach (var m in messages) m();
			var bs = Behaviours();
			foreach (var b in bs) if (Runs(b) && !b.started) { b.started = true; Send0(b, "Start"); }
			foreach (var b in bs) if (Runs(b) && b.started) Send0(b, "Update");
			foreach (var co in coroutines.ToArray()) if (Ready(co)) Advance(co);
			foreach (var i in invokes.ToArray()) {
				if (!invokes.Contains(i) || i.due > Time.time) continue;
				if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
				if (!Send0(i.owner, i.name)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
			foreach (var b in bs) if (Runs(b) && b.started) Send0(b, "LateUpdate");
			foreach (var b in Behaviours()) if (Runs(b) && b.started) Send0(b, "OnGUI");
			GUILayout.pressed = null;
			var due = doomed.FindAll(d => d.Value <= Time.time);
			doomed.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) DestroyNow(d.Key);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			if (!owner.gameObject.live) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static bool Ready(Coroutine co) {
			if (co.done || frame <= co.frame) return false;
			if (co.wait is Coroutine c) return c.done;
			if (co.wait is WaitForSeconds) return Time.time >= co.until;
			if (co.wait is WWW w) return w.isDone;
			return true;
		}

		static void Advance(Coroutine co) {
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more) {
				co.done = true;
				coroutines.Remove(co);
				var w = co.waiter;
				if (w != null && !w.done && w.wait == co) Advance(w);
				return;
			}
			co.frame = frame;
			co.wait = co.routine.Current;
			if (co.wait is WaitForSeconds s) co.until = Time.time + s.seconds;
			else if (co.wait is IEnumerator e) co.wait = StartCoroutine(co.owner, e, null);
			if (co.wait is Coroutine c && !c.done) c.waiter = co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method, bool all) {
			foreach (var co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner) && (all || co.method == method)) { co.done = true; coroutines.Remove(co); }
		}

		// ---- destruction ----
		internal static void DestroyNow(Object o) {
			if (o is null || o.destroyed) return;
			if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (o is GameObject g) Kill(g);
			else if (o is Component c) { Kill(c); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		static void Kill(GameObject g) {
			foreach (var c in g.components.ToArray()) Kill(c);
			foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject);
			g.destroyed = true;
			g.live = false;
			objects.Remove(g);
			g.transform.parent?.children.Remove(g.transform);
		}

		static void Kill(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour b) {
				if (b.enableSent) { b.enableSent = false; Send0(b, "OnDisable"); }
				StopCoroutines(b, null, true);
				invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
				if (b.awoken) Send0(b, "OnDestroy");
			}
			c.destroyed = true;
		}
	}
}
