/*
 * Drives the settings screen: it loads the stored options, shows the sound and label toggles as
 * white/grey button pairs, and writes each change straight back to storage. Start runs
 * DoDataExchange, which fetches the options record and replays the matching click handler for each
 * flag, so the buttons, saved data and audio volume agree from the first frame. Entering the scene
 * shows the TopMenu overlay and listens for wallet item changes to drop the ad banner, and leaving
 * undoes both. Restore and reset hand off to the store handler and to a confirmation alert.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Store;
using Data;

public class SettingSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    /// <summary>
    /// Assigned in DoDataExchange; the sound and label handlers write to it, so they depend on that
    /// call having run first.
    /// </summary>
    Data.Options.Record		options;					// Data에 정의된 데이터를 로컬변수에 
    
    [SerializeField]
    [HideInInspector]
    tk2dSprite			Form_btn_labelOn;			// btn_labelOn
    [SerializeField]
    [HideInInspector]
    tk2dTextMesh		Form_btn_labelOn_txt;		// btn_labelOn_txt

    [SerializeField]
    [HideInInspector]
    tk2dSprite			Form_btn_soundOn;			// btn_soundOn
    [SerializeField]
    [HideInInspector]
    tk2dTextMesh		Form_btn_soundOn_txt;		// btn_soundOn_txt

    [SerializeField]
    [HideInInspector]
    tk2dSprite			Form_btn_labelOff;			// btn_labelOff
    [HideInInspector]
    [SerializeField]
    tk2dTextMesh		Form_btn_labelOff_txt;		// btn_labelOff_txt
    [HideInInspector]
    [SerializeField]
    tk2dSprite			Form_btn_Restore;			// btn_Restore

    [HideInInspector]
    [SerializeField]
    tk2dSprite			Form_btn_soundOff;			// btn_soundOff
    [SerializeField]
    [HideInInspector]
    tk2dTextMesh		Form_btn_soundOff_txt;		// btn_soundOff_txt
    [HideInInspector]
    [SerializeField]
    tk2dSprite			Form_btn_Reset;				// btn_Reset

    void Start()
    {
        DoDataExchange();
    }


    // 폼과 데이터 연결시켜주는 역할
    public void DoDataExchange()
    {
        // 1 객체 참조 설정
        options = DataContainer<Data.Root>.Data.options.record;


        // 2 데이터연결
        // 이펙트 사운드
        if (options.sfx)
            OnClick_Form_btn_soundOn();
        else
            OnClick_Form_btn_soundOff();

        // 라벨 On
        if (options.label)
            OnClick_Form_btn_labelOn();
        else
            OnClick_Form_btn_labelOff();
    }

    public void OnEnterScene(GameObject lastScene)
	{
        // Added on every entry and removed in OnLeaveScene; without the matching removal, each
        // re-entry would register the handler once more.
        Wallet.itemChangedCallback += OnMsgItemChange;
        Scene.ShowOverlay("TopMenu", true);
	}
	
	public void OnLeaveScene()
	{
        Wallet.itemChangedCallback -= OnMsgItemChange;
        Scene.ShowOverlay("TopMenu", false);
	}
    


    // btn_Restore
    void OnClick_Form_btn_Restore()
    {
        // The button's object and this handler's position are passed to the store handler, which
        // carries out the restore.
        SingletonMonoBehaviour<StoreProcessHandler>.Instance.ProcessRestoreAllPurchases(Form_btn_Restore.gameObject, transform.position);
    }

    // btn_soundOn
    void OnClick_Form_btn_soundOn()
    {
        // data
        options.sfx				= true;
        // Saved on each toggle, including when DoDataExchange replays this handler at start.
        DataContainer<Data.Root>.Data.options.SaveContext();
        
        // form
        Form_btn_soundOn.color	= Form_btn_soundOn_txt.color	= Color.white;
        // The chosen button and its label turn white and the other pair grey; the chained
        // assignment gives sprite and text the same colour.
        Form_btn_soundOff.color	= Form_btn_soundOff_txt.color	= Color.gray;
        
        // rendering 반영
        Form_btn_soundOn_txt.Commit();
        // A text mesh only shows its new colour after Commit, so both labels are committed.
        Form_btn_soundOff_txt.Commit();

        // AudioObserver
        float volume = options.sfx ? 1.0f : 0.0f;
        AudioObserver.SetVolume(volume);
    }
    
    // btn_soundOff
    void OnClick_Form_btn_soundOff()
    {
        // data
        options.sfx				= false;
        DataContainer<Data.Root>.Data.options.SaveContext();
        
        // form
        Form_btn_soundOn.color	= Form_btn_soundOn_txt.color	= Color.gray;
        Form_btn_soundOff.color	= Form_btn_soundOff_txt.color	= Color.white;

        // rendering 반영
        Form_btn_soundOn_txt.Commit();
        Form_btn_soundOff_txt.Commit();

        // AudioObserver
        float volume = options.sfx ? 1.0f : 0.0f;
        AudioObserver.SetVolume(volume);
    }
    
    
    // btn_Reset
    void OnClick_Form_btn_Reset()
    {
        Platform.SystemAlert("IDM_RESET", "IDM_RESET_MSG", "IDM_YES", "IDM_NO", (bool isOK) => {
            // Only a confirmed alert resets the record; declining leaves the data unchanged.
            if (isOK)
            {
                DataContainer<Data.Root>.Data.ResetRecord();
            }
        });
    }
    
    
    // btn_back
    void OnClick_Form_back()
    {
        // Returns to IntroScene with a 0.5 transition time.
        Scene.ChangeTo("IntroScene", 0.5f);
    }
    
    // btn_labelOn
    void OnClick_Form_btn_labelOn()
    {
        // data
        options.label				= true;
        DataContainer<Data.Root>.Data.options.SaveContext();
        
        // form
        Form_btn_labelOn.color = Form_btn_labelOn_txt.color = Color.white;
        // Same white/grey pairing as the sound buttons; the label toggle only changes
        // options.label and these buttons here.
        Form_btn_labelOff.color = Form_btn_labelOff_txt.color = Color.gray;
        
        // rendering 반영
        Form_btn_labelOn_txt.Commit();
        Form_btn_labelOff_txt.Commit();
    }
    
    // btn_labelOff
    void OnClick_Form_btn_labelOff()
    {
        // data
        options.label				= false;
        DataContainer<Data.Root>.Data.options.SaveContext();
        
        // form
        Form_btn_labelOn.color			= Form_btn_labelOn_txt.color	= Color.gray;
        Form_btn_labelOff.color			= Form_btn_labelOff_txt.color	= Color.white;

        // rendering 반영
        Form_btn_labelOn_txt.Commit();
        Form_btn_labelOff_txt.Commit();
    }


#region Logic
    void OnMsgItemChange(InventoryItem item, int count)
    {
        // The item name is cast to string before comparing; the banner is destroyed when the
        // changed item is AdFree or UncleBill.IsRich holds, whatever the count.
        if ((string)item.name == "AdFree" ||
            UncleBill.IsRich)
        {
            AdlibHelper.destroyBanner();
        }
    }
#endregion
}
