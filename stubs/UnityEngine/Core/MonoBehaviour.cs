// Stand-in for Unity's MonoBehaviour, coroutines and Invoke (the engine is not available here).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
		internal Coroutine waiter;
		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableSent, started;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) {
			var ms = Engine.Methods(GetType(), methodName);
			if (ms.Count == 0) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var m = ms[0];
			IEnumerator e;
			try { e = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator; }
			catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); return null; }
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		// only coroutines started by name
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName, false);

		// game time; runs on inactive or disabled objects too, until destroyed or cancelled
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invokes.Add(new Invocation { owner = this, name = methodName, due = Time.time + time, rate = repeatRate });
	}
}
