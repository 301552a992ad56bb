using UnityEngine;

/// <summary>
/// Tints the button's sprite with downColor while pressed and upColor otherwise.
/// </summary>
public class ColorButton : MonoBehaviour {
	public Color upColor = Color.white;
	public Color downColor = Color.white;

	void Start(){
		tk2dButton button = GetComponent<tk2dButton>();
		button.ButtonDownEvent += OnMsgButtonDown;
		button.ButtonUpEvent += OnMsgButtonUp;
		OnMsgButtonUp(button);
	}

	void OnMsgButtonDown(tk2dButton button){
		GetComponent<tk2dBaseSprite>().color = downColor;
	}

	void OnMsgButtonUp(tk2dButton button){
		GetComponent<tk2dBaseSprite>().color = upColor;
	}
}
