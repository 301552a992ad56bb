using UnityEngine;

/// <summary>
/// Makes its object dance (a short scale pulse) each time it is enabled; OnEnable is public so
/// callers can restart the dance, and resetDance stops it.
/// </summary>
public class AnimationController : MonoBehaviour {
	public float duration = 1f;
	public float amount = 0.15f;
	Vector3 _scale;
	float _time = -1f;

	void Awake(){
		_scale = transform.localScale;
	}

	public void OnEnable(){
		_time = 0f;
	}

	void Update(){
		if (_time < 0f) return;
		_time += Time.deltaTime;
		if (_time >= duration)
			resetDance();
		else
			transform.localScale = _scale * (1f + amount * Mathf.Sin(_time * 4f * 3.14159f / duration));
	}

	void resetDance(){
		_time = -1f;
		transform.localScale = _scale;
	}
}
