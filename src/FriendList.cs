/*
 * Holds atlases, fonts, a scroll root and a camera set in the inspector, plus a click callback.
 * That callback is not serialized and so must be assigned from code; HandleClick forwards a
 * clicked object to it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PriveLio;
using System;

public class FriendList : MonoBehaviour {

	public UIAtlas gameAtlas;
	public UIAtlas userAtlas;

	public GameObject scrollRoot;
	public UICamera uiCamera;
	
	public UIFont digitFontBig;
	public UIFont digitFontSmall;
	public UIFont digitFontNormal;
	public UIFont fntNanum24;

	[System.NonSerialized]
	public System.Action<GameObject> clickHandler;

	void Start(){

	}

	private void HandleClick(GameObject sender){
		clickHandler.SafeCallback(sender);
	}
}
