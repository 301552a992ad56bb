// Stand-in for Holoville HOTween: tweens float, Vector3 and Color fields/properties by name over game time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
	public static class HOTween {
		static HOTweenRunner runner;
		internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms){
			var t = new Tweener(p_target, p_duration, p_parms);
			Run(t);
			return t;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal){
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		internal static void Run(ABSTweenComponent c){
			if (runner == null) runner = new GameObject("HOTween").AddComponent<HOTweenRunner>();
			running.Add(c);
		}
	}

	// The hidden object that steps the running tweens once a frame.
	class HOTweenRunner : MonoBehaviour {
		void Update(){
			foreach (var c in HOTween.running.ToArray()) {
				float dt = Time.deltaTime;
				if (c.Step(ref dt)) HOTween.running.Remove(c);
			}
		}
	}

	public interface IHOTweenComponent {
	}

	public abstract class ABSTweenComponent : IHOTweenComponent {
		// Advances by dt; true when finished, dt then holds the time left over.
		internal abstract bool Step(ref float dt);
	}

	public class TweenDelegate {
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}

	public class TweenEvent {
		public readonly object[] parms;
		internal TweenEvent(object[] p){ parms = p; }
	}

	public class TweenParms {
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal float delay;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public TweenParms Prop(string p_propName, object p_endVal){
			props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
			return this;
		}
		public TweenParms Delay(float p_delay){ delay = p_delay; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function){ onComplete = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms){
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}
	}

	public class Tweener : ABSTweenComponent {
		readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		float delay, elapsed;
		bool started, done;
		MemberInfo[] members;
		object[] from;

		internal Tweener(object target, float duration, TweenParms parms){
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			delay = parms.delay;
		}

		internal float Duration { get { return parms.delay + duration; } }

		internal override bool Step(ref float dt){
			if (done) return true;
			if (target is UnityEngine.Object o && o == null) return done = true;
			if (delay > 0) {
				delay -= dt;
				if (delay > 0) return false;
				dt = -delay;
				delay = 0;
			}
			if (!started) Begin();
			elapsed += dt;
			float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
			for (int i = 0; i < members.Length; i++) Set(members[i], Lerp(from[i], parms.props[i].Value, t));
			if (t < 1) return false;
			dt = elapsed - duration;
			done = true;
			if (parms.onComplete != null) parms.onComplete();
			if (parms.onCompleteWParms != null) parms.onCompleteWParms(new TweenEvent(parms.onCompleteParms));
			return true;
		}

		// Start values are read when the tween starts running (after its delay).
		void Begin(){
			started = true;
			int n = parms.props.Count;
			members = new MemberInfo[n];
			from = new object[n];
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (int i = 0; i < n; i++) {
				string name = parms.props[i].Key;
				members[i] = (MemberInfo)target.GetType().GetProperty(name, flags) ?? target.GetType().GetField(name, flags);
				if (members[i] == null) throw new ArgumentException("HOTween: no property or field " + name + " on " + target.GetType());
				from[i] = members[i] is PropertyInfo p ? p.GetValue(target, null) : ((FieldInfo)members[i]).GetValue(target);
			}
		}

		void Set(MemberInfo m, object v){
			if (m is PropertyInfo p) p.SetValue(target, v, null);
			else ((FieldInfo)m).SetValue(target, v);
		}

		static object Lerp(object a, object b, float t){
			if (a is float fa) return fa + (Convert.ToSingle(b) - fa) * t;
			if (a is Vector3 va) return Vector3.Lerp(va, (Vector3)b, t);
			if (a is Color ca) return Color.Lerp(ca, (Color)b, t);
			throw new NotSupportedException("HOTween: cannot tween " + a.GetType());
		}
	}

	public class SequenceParms {
	}

	// Runs its tweens one after another once played.
	public class Sequence : ABSTweenComponent {
		readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();
		int current;
		float total;

		/// <summary>
		/// p_parms is ignored in this stub, unlike HOTween, whose SequenceParms carry settings such
		/// as loops and an OnComplete callback.
		/// </summary>
		public Sequence(SequenceParms p_parms){
		}

		public float Append(IHOTweenComponent p_twMember){
			var c = (ABSTweenComponent)p_twMember;
			HOTween.running.Remove(c);
			items.Add(c);
			// Only Tweener durations are summed here, so a nested Sequence adds nothing to the
			// returned total, unlike HOTween, which counts its duration.
			if (c is Tweener tw) total += tw.Duration;
			return total;
		}

		public void Play(){
			if (!HOTween.running.Contains(this)) HOTween.Run(this);
		}

		internal override bool Step(ref float dt){
			while (current < items.Count) {
				if (!items[current].Step(ref dt)) return false;
				current++;
			}
			return true;
		}
	}
}
