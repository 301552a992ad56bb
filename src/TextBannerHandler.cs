/*
 * Loads localized banner texts in Start and writes one of them into this object's tk2dTextMesh on
 * request. Package and hint banners show a random entry, while the store banner always shows its
 * single message.
 */
using System;
using UnityEngine;

public class TextBannerHandler : MonoBehaviour {
	public string[] storeHintMessage;				//초대배너용 메시지 목록
	
	public string[] storeMessage;					//스토어 배너용 메시지 목록
	
	public string[] packageMessages;				//구매유도배너용 메시지 목록
	
	public String BannerType = string.Empty;		//배너의 종류?
	

	// Use this for initialization
	void Start () {
		Load();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Replaces any arrays set in the Inspector, so the set methods show these texts only after
	/// Start has run.
	/// </summary>
	void Load(){
		storeHintMessage = Locale.GetString("@IDM_HINT_BANNER").ToString().Split(new char[]{'|'});
		
		storeMessage = new String[1];
		storeMessage[0] = Locale.GetString("@IDM_STORE_BANNER");
		
		packageMessages = Locale.GetString("@IDM_PACKAGE_BANNER").ToString().Split(new char[]{'|'});
		Debug.Log("packageMessages count : " + packageMessages.Length);
	}
	
	public void setPackageBanner(){
		// Split always returns at least one entry, and Range(0, Length) excludes Length, so the
		// index stays in range.
		gameObject.GetComponent<tk2dTextMesh>().text = packageMessages[UnityEngine.Random.Range(0,packageMessages.Length)];
		gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
	
	public void setHintBanner(){
		gameObject.GetComponent<tk2dTextMesh>().text = storeHintMessage[UnityEngine.Random.Range(0,storeHintMessage.Length)];
		gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
	
	public void setStoreBanner(){
		gameObject.GetComponent<tk2dTextMesh>().text = storeMessage[0];
		gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
	
	private void	GoStore()
	{
		Scene.ChangeTo("MorePackageScene", 0.5f);
	}
}
