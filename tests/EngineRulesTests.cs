using UnityEngine;
using Xunit;

namespace PriveLio.Tests
{
	/// The engine stand-in's rules that the game's jobs lean on, run in this process.
	public class EngineRulesTests
	{
		public class Holder : MonoBehaviour {
			public GameObject child;
			public Holder other;
			public int calls;
			public object last;
			void Ping(){ calls++; }
			void Take(object value){ last = value; }
		}

		[Fact]
		public void InstantiateRemapsReferencesInsideTheCloneOnly(){
			var outside = new GameObject("outside").AddComponent<Holder>();
			var root = new GameObject("root");
			var kid = new GameObject("kid");
			kid.transform.parent = root.transform;
			var h = root.AddComponent<Holder>();
			h.child = kid;
			h.other = outside;

			var copy = (GameObject)Object.Instantiate(root);
			var hc = copy.GetComponent<Holder>();
			Assert.NotSame(kid, hc.child);
			Assert.Same(copy.transform.Find("kid").gameObject, hc.child);
			Assert.Same(outside, hc.other);
		}

		[Fact]
		public void SendMessageCallsAParameterlessMethodAndPassesValuesToOthers(){
			var go = new GameObject("target");
			var h = go.AddComponent<Holder>();
			go.SendMessage("Ping", go);
			go.SendMessage("Take", 7);
			Assert.Equal(1, h.calls);
			Assert.Equal(7, h.last);
		}

		[Fact]
		public void DestroyTakesEffectAtTheEndOfTheFrame(){
			var go = new GameObject("doomed");
			Object.Destroy(go);
			Assert.True(go != null);
			EngineHost.Step(1 / 60f);
			Assert.True(go == null);
		}
	}
}
