// Stand-in for NGUI's UITweener and TweenColor: a widget's colour moves to a target over game time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public float duration = 1f;
	float factor;

	protected abstract void OnUpdate(float factor);

	void Update(){
		factor = duration > 0 ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
		OnUpdate(factor);
		if (factor < 1f) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
	}

	// Restarts (or adds) the tweener of type T on go; the finished callback is cleared.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.factor = 0;
		comp.duration = duration;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	public static TweenColor Begin(GameObject go, float duration, Color color){
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		comp.from = w != null ? w.color : Color.white;
		comp.to = color;
		return comp;
	}

	protected override void OnUpdate(float factor){
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}
