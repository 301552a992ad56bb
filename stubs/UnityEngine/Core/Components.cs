// Stand-in for Unity's Renderer, MeshRenderer, Material, AudioSource and AudioClip (the engine is not available here; nothing is drawn or played).
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class AudioClip : Object { }

	// a played sound is logged as "[Sound] clip name", with its volume when not 1
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute;
		public void Play() { if (!(clip is null)) Debug.Log("[Sound] " + clip.name); }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip is null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
			else Debug.Log("[Sound] " + clip.name + (volume * volumeScale != 1f ? " (volume " + (volume * volumeScale).ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" : ""));
		}
	}
}
