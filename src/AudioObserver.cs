using UnityEngine;
using PriveLio;

/// <summary>
/// Plays the interface sounds (button presses) at one volume, which the sound option sets.
/// </summary>
public static class AudioObserver {
	static float _volume = 1f;
	static AudioSource _source;

	public static void SetVolume(float volume){
		_volume = volume;
	}

	public static void Play(AudioClip clip){
		if (null == _source)
			_source = GameObjectExt.CreateTemporaryGameObjectWithComponent<AudioSource>();
		_source.PlayOneShot(clip, _volume);
	}
}
