// Stand-in for Unity's Renderer, MeshRenderer, AudioSource and AudioClip (the engine is not available here; nothing is drawn or played).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	public class AudioClip : Object { }

	// a played sound is logged as "[Sound] clip name", with its volume when not 1
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public void Play() { if (!(clip is null)) Debug.Log("[Sound] " + clip.name); }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip is null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
			else Debug.Log("[Sound] " + clip.name + (volume * volumeScale != 1f ? " (volume " + (volume * volumeScale).ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" : ""));
		}
	}
}
