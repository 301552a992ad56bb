/*
 * Loading screen that grows a progress bar in steps and then moves to the intro scene; after
 * leaving, it hides its camera two seconds later.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Data;
using PriveLio;
using PriveLio.Extension;

public class LoadingSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public GameObject bgProgress,Progress,title;
	float prog;
	
	#region IHandlerBase Members
	
	public void DoDataExchange ()
	{
	}
	
	#endregion

	// Use this for initialization
	void Start () {
		StartCoroutine("startProgress");
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	#region IGameState implementation
	public void OnEnterScene (GameObject lastScene)
	{
		Wallet.itemChangedCallback += OnMsgItemChange;
	}
		
	public void OnLeaveScene ()
	{
		Wallet.itemChangedCallback -= OnMsgItemChange;
		// The delay leaves the camera on while the scene change runs.
		Invoke ("hide_all", 2f);

	} 
	
	IEnumerator startProgress()
	{
		// Each 0.05 s step adds 4.98 to the bar's x scale; the 32nd step reaches 159.36, starts
		// the scene change and ends the loop, about 1.6 s in.
		while(prog<159f)
		{
			yield return new WaitForSeconds (0.05f);
			Vector3 scale = Progress.gameObject.GetComponent<tk2dSprite> ().scale;
			prog+= 4.98f;
			if(prog>=159f)
			{
				Scene.ChangeTo("IntroScene",0.5f);
			}
			Progress.gameObject.GetComponent<tk2dSprite> ().scale = new Vector3 (prog, scale.y, scale.z);
		}
	}

	public void hide_all()
	{
		Scene.FindInChildren(this.gameObject,"cam").SetActive(false);
	}

	void OnMsgItemChange (InventoryItem item, int count)
	{
		if (item.name == Const.iapAdFree || PriveLio.Store.UncleBill.IsRich)
		{
			AdlibHelper.destroyBanner();
		}
	}
	#endregion
}
