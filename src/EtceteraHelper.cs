using UnityEngine;
using PriveLio;

/// <summary>
/// Review prompt: after InitAskForReview, AskForReview shows the system alert and a yes opens the
/// game's store page.
/// </summary>
public class EtceteraHelper : Singleton<EtceteraHelper> {
	GameObject _target;

	public void InitAskForReview(GameObject go) {
		_target = go;
	}

	public void AskForReview(string title, string message) {
		if (_target == null) {
			Debug.LogWarning("EtceteraHelper : call InitAskForReview first");
			return;
		}
		DeviceDialog.Alert(title, message, Locale.GetString("IDM_YES"), Locale.GetString("IDM_NO"), (bool yes) => {
			if (yes)
				Application.OpenURL("market://details?id=" + NativeInterface.GetBundleIdentifier());
		});
	}
}
