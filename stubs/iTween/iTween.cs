// Stand-in for the iTween library: ScaleFrom, ColorFrom and MoveTo animate over game time through a component on the object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	float time, elapsed;
	Action<float> apply;

	public static void ScaleFrom(GameObject target, Vector3 amount, float time){
		Transform t = target.transform;
		Vector3 to = t.localScale;
		t.localScale = amount;
		Launch(target, time, k => t.localScale = Vector3.Lerp(amount, to, k));
	}

	// Colours of the 2D Toolkit sprites and text meshes on the object and its children.
	public static void ColorFrom(GameObject target, Color color, float time){
		var sets = new List<Action<float>>();
		foreach (var s in target.GetComponentsInChildren<tk2dBaseSprite>()) { var c = s; Color to = c.color; sets.Add(k => c.color = Color.Lerp(color, to, k)); }
		foreach (var s in target.GetComponentsInChildren<tk2dTextMesh>()) { var c = s; Color to = c.color; sets.Add(k => c.color = Color.Lerp(color, to, k)); }
		foreach (var set in sets) set(0);
		Launch(target, time, k => { foreach (var set in sets) set(k); });
	}

	// args: "position" (Vector3), "time" (seconds), "islocal" (moves localPosition when true).
	public static void MoveTo(GameObject target, Hashtable args){
		Transform t = target.transform;
		Vector3 to = (Vector3)args["position"];
		bool local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		Vector3 from = local ? t.localPosition : t.position;
		float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		Launch(target, time, k => {
			if (local) t.localPosition = Vector3.Lerp(from, to, k);
			else t.position = Vector3.Lerp(from, to, k);
		});
	}

	// Stops the object's animations where they are.
	public static void Stop(GameObject target){
		foreach (var tw in target.GetComponents<iTween>()) {
			tw.enabled = false;
			Destroy(tw);
		}
	}

	static void Launch(GameObject target, float time, Action<float> apply){
		var tw = target.AddComponent<iTween>();
		tw.time = time;
		tw.apply = apply;
		if (time <= 0) tw.Finish();
	}

	void Update(){
		if (apply == null) return;
		elapsed += Time.deltaTime;
		if (elapsed >= time) Finish();
		else apply(elapsed / time);
	}

	void Finish(){
		apply(1);
		apply = null;
		enabled = false;
		Destroy(this);
	}
}
