using System;
using System.Collections;
using System.Text;
using UnityEngine;
using PriveLio;
using JsonFx.Json;

public class AdlibHelper : AutoActivatorSingleton<AdlibHelper>
{
	[Serializable]
	public class PlatformID 
	{
		public string iPhone;
		public string iPad;
		public string Android;
		
		public override string ToString()
		{
			return Android;
		}
		public static implicit operator string(PlatformID val)
		{
		    return val.ToString();
		}
	}
	[Serializable]
	public class AdLibLocale
	{
		public LocalePair[] localeKeys;	//key per locale
		
		public string AndroidKR_Tstore;
		public string AndroidKR_OllehStore;

		[Serializable]
		public class LocalePair
		{
			public LocaleType locale;
			public PlatformID key;
		}
		
		public override string ToString()
		{
			if (Platform.Info.storeType == PlatformInfo.StoreType.Tstore)
				return AndroidKR_Tstore;
			
			if (Platform.Info.storeType == PlatformInfo.StoreType.OllehStore)
				return AndroidKR_OllehStore;
			
			{
				string currentLocale = Locale.current.ToString().ToLower();

				var localePair = Array.Find(localeKeys, (LocalePair lc) => lc.locale.ToString().ToLower() == currentLocale);
				if (localePair == null) {
					if (localeKeys.Length == 0)
					{
						Dbg.LogError("No AdLib Key exist");
						return string.Empty;
					}

					return localeKeys[0].key.ToString();
				}
				return localePair.key.ToString();
			}
		}
		
		public static implicit operator string(AdLibLocale val)
		{
		    return val.ToString();
		}
	}
	
	public AdLibLocale ADLIB_ID;
	public PlatformID ADAM_ID;
	public PlatformID ADCUBE_ID;
	public PlatformID ADMOB_ID;
	public PlatformID ADMOB_INTERSTITIAL_ID;
	public PlatformID CAULY_ID;
	public PlatformID NAVER_ID;
	public bool bannerOnBottom = true;

	private static bool initialized = false;
	private static bool created = false;
	
	#if UNITY_ANDROID
	private static AndroidJavaObject _adlibBind;
	#endif
	
	#region Interface
	public static void _adLibInit(string adlibKey, string APPID_dict, bool enableLogging)
	{
		#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android) return;
		
		using(AndroidJavaClass cls_AdlibBind = new AndroidJavaClass("com.privelio.AdlibBind"))
		{
			_adlibBind = cls_AdlibBind.CallStatic<AndroidJavaObject>( "instance" );
		}
		
		_adlibBind.Call( "Init", adlibKey, APPID_dict, enableLogging );
		#endif
	}
	
	public static void _adLibCreateBanner(bool bannerOnBottom)
	{
		#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android) return;
		
		_adlibBind.Call( "CreateBanner", bannerOnBottom );
		#endif
	}
	
	public static void _adLibDestroyBanner()
	{
		#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android) return;
		
		_adlibBind.Call( "DestroyBanner" );
		#endif 
	}
	
	public static void _adLibLoadAdMobInterstitial(string adlibKey)
	{
		#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android) return;
		
		_adlibBind.Call( "LoadAdMobInterstitial", adlibKey );
		#endif
	}
	
	public static void _adLibShowAdMobInterstitial()
	{
		#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android) return;
		
		_adlibBind.Call( "ShowAdMobInterstitial" );
		#endif 
	}
	

	#endregion Interface
	
	#region PlayerPrefs save/load for downloading KEY in android
	#region Keys
	private const string ADLIB_URL = "https://config.example/api/config/adlibr/";
	
	public bool updateKeyConfig = false;
	public bool dontCacheKeyConfig = false;
	private static int updateFrequencyOnSuccess = 25;
	private static int updateFrequencyOnFail = 6;
	[Serializable]
	class Info
	{
		public AdLibLocale ADLIB_ID;
		public PlatformID ADAM_ID;
		public PlatformID ADCUBE_ID;
		public PlatformID ADMOB_ID;
		public PlatformID CAULY_ID;
		public PlatformID NAVER_ID;
	}
	
	public void LoadFromString(string json)
	{
		Dbg.Log("LoadFromString : " + json);
		Info info  = JsonReader.Deserialize<Info>(json);
		ADLIB_ID = info.ADLIB_ID;
		ADAM_ID = info.ADAM_ID;
		ADCUBE_ID = info.ADCUBE_ID;
		ADMOB_ID = info.ADMOB_ID;
		CAULY_ID = info.CAULY_ID;
		NAVER_ID = info.NAVER_ID;
	}
	

	public string SaveToString()
	{
		Info info = new Info();
		info.ADLIB_ID = ADLIB_ID;
		info.ADAM_ID = ADAM_ID;
		info.ADCUBE_ID = ADCUBE_ID;
		info.ADMOB_ID = ADMOB_ID;
		info.CAULY_ID = CAULY_ID;
		info.NAVER_ID = NAVER_ID;

		//write to memory
		StringBuilder sb = new StringBuilder();
		JsonWriterSettings settings = new JsonWriterSettings();  
		settings.PrettyPrint = true;
		 
		using (JsonWriter jsonWriter = new JsonWriter(sb, settings)) 
		{  
			jsonWriter.Write(info);  
		}
		return sb.ToString();
	}

	#endregion Keys
		
	// Download keys
	IEnumerator downloadAdlibrKeys()
	{
		Dbg.Log("trying to Downloading : " + ADLIB_URL + "adlibr." + NativeInterface.GetBundleIdentifier() + ".json");
		WWW www = new WWW(ADLIB_URL + "adlibr." + NativeInterface.GetBundleIdentifier() + ".json");
		yield return www;
 
        if (www.error == null)
        {
			Dbg.Log("Adlib Config update success");
            LoadFromString(www.text);
            
            // Save to PlayerPrefs
            PlayerPrefs.SetString("AdlibrKeys", www.text);
            PlayerPrefs.SetString("AdlibrKeysUpdate", DateTime.UtcNow.AddHours(updateFrequencyOnSuccess).ToString());
            
        }
        else
        {
			Dbg.LogError("AdlibHelper Download Fail : " + ADLIB_URL + "adlibr." + NativeInterface.GetBundleIdentifier() + ".json" + "\n" + www.error);
            PlayerPrefs.SetString("AdlibrKeysUpdate", DateTime.UtcNow.AddHours(updateFrequencyOnFail + UnityEngine.Random.Range(0,2)).ToString());
        }
	}
	
	
	// check update frecquency, and update
	void checkUpdate()
	{
		if (!dontCacheKeyConfig && PlayerPrefs.HasKey("AdlibrKeysUpdate"))
		{
			DateTime updateTime = DateTime.Parse( PlayerPrefs.GetString("AdlibrKeysUpdate") );
			if (updateTime < DateTime.UtcNow)
	        {
				StartCoroutine( downloadAdlibrKeys() );
			}
		}
		else
        {
			StartCoroutine( downloadAdlibrKeys() );
		}
	}
	

	protected override void Awake()
	{
		base.Awake();
		if (PlayerPrefs.HasKey("AdlibrKeys"))
		{
			string json = PlayerPrefs.GetString("AdlibrKeys");
			LoadFromString( json );
		}
		
        if (updateKeyConfig)
        {
		    checkUpdate();
        }
	}
	

	#endregion PlayerPrefs save/load for downloading KEY in android
	
    void Start()
	{
		Hashtable appIds = new Hashtable();
		appIds["ADAM"] = ADAM_ID.ToString();
		appIds["ADCUBE"] = ADCUBE_ID.ToString();
		appIds["ADMOB"] = ADMOB_ID.ToString();
		appIds["CAULY"] = CAULY_ID.ToString();
		appIds["NAVER"] = NAVER_ID.ToString();

		if (String.IsNullOrEmpty(ADLIB_ID.ToString()))
		{
			Dbg.LogError("AdlibHelper.Start ADLIB_ID is not set!");
			return;
		}
		
		bool useTestAgency = false;
		
		#if UNITY_EDITOR
		useTestAgency = true;
		#endif
		
		_adLibInit( ADLIB_ID, appIds.toJson(), useTestAgency );
		
		initialized = true;
		
		if (created)
			createBanner();
	}
	
	public static void createBanner()
	{
		if (!initialized) { created = true; return; }
		_adLibCreateBanner(AutoActivatorSingleton<AdlibHelper>.Instance.bannerOnBottom);
	}
	
	
	public static void destroyBanner()
	{
		if (!initialized) { created = false; return; }
		
		_adLibDestroyBanner();
	}
	
	public static float GetBannerHeightInPixel()
	{
		float bannerSize = 50;	//it will be dp, not px
		if (DisplayMetricsAndroid.Density != 0f)
			bannerSize *= DisplayMetricsAndroid.Density;
		
		return bannerSize;
	}
	
	static Action<bool> onGADInterstitialLoaded = null;
	
	public static void LoadAdMobInterstitial(Action<bool> callback)
	{
		onGADInterstitialLoaded = callback;
		
		// 중재 ADMOB
		if (string.IsNullOrEmpty(AutoActivatorSingleton<AdlibHelper>.Instance.ADMOB_INTERSTITIAL_ID))
			_adLibLoadAdMobInterstitial(AutoActivatorSingleton<AdlibHelper>.Instance.ADMOB_ID);
		else// 직접 ADMOB
			_adLibLoadAdMobInterstitial(AutoActivatorSingleton<AdlibHelper>.Instance.ADMOB_INTERSTITIAL_ID);
	}
	
	public void adlibInterstitialLoaded(string result)
	{
		Dbg.Log("AdlibHelper.adlibInterstitialLoaded:"+result);
		Platform.SafeCallback<bool>(onGADInterstitialLoaded, result == "true");
		onGADInterstitialLoaded = null;
	}
	
	static Action onGADInterstitialClosed = null;
	
	public static void ShowAdMobInterstitial(Action onClose = null)
	{
		onGADInterstitialClosed = onClose;
		_adLibShowAdMobInterstitial();
	}
	public void adlibInterstitialClosed(string msg)
	{
		Dbg.Log("AdlibHelper.adlibInterstitialClosed");
		
		PlatformUI.CheckScreenOrientation();
		Platform.SafeCallback(onGADInterstitialClosed);
		onGADInterstitialClosed = null;
	}
}
