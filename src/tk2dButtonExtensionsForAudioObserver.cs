using UnityEngine;

public static class tk2dButtonExtensionsForAudioObserver {
	/// <summary>
	/// Plays clip through AudioObserver whenever the button is pressed down.
	/// </summary>
	public static void RegisterAudioObserver(this tk2dButton button, AudioClip clip){
		button.ButtonDownEvent += delegate(tk2dButton source) {
			AudioObserver.Play(clip);
		};
	}
}
