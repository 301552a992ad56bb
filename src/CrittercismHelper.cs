using System;
using UnityEngine;
using System.Collections;
using PriveLio;

/// <summary>
/// Crittercism exception logging.
/// Java 는 합성언어. 
/// Unity 에 올라 오는 Exception 은 사실 Unity 가 Wrapping 한 객체로 Java 에서 캐치한 객체가 확인이 되지만,
/// 정작 Exception 의 위치등을 잘 표시하지 못한다.
/// 
/// 따라서, 적절하게 필터링 해서 어디에서 Crash 가 났는지를 잡도록 해야만 한다.
/// </summary>
public class CrittercismHelper : AutoActivator
{
	const bool _ShowDebugOnOnRelease = false;

    #region 연동하는 iOS SDK의 앱아이디
	[Serializable]
	public class iOSKey
	{
	    public string appID;
	}
    [SerializeField]
    public iOSKey iOS;

	[Serializable]
	public class androidKey
	{
	    public string appID;
	}
    [SerializeField]
    public androidKey android; 
    #endregion 연동하는 iOS SDK의 앱아이디

	private static AndroidJavaClass mCrittercismsPlugin;
    #region Crittercism 유니티 Android Plugin 연동
    private static bool _IsUnityPluginInited = false;
	private static void Crittercism_EnableWithAppID(string appID)
	{
		// Off Android the plugin class is never set, and the handlers below return early.
		if (Application.platform != RuntimePlatform.Android) return;

		AndroidJavaClass cls_activityStarterClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject _curActivity = cls_activityStarterClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		mCrittercismsPlugin = new AndroidJavaClass("com.crittercism.unity.CrittercismAndroid");
		if (mCrittercismsPlugin == null)
		{
			Debug.LogError("To find Crittercism Plugin");
			throw new Exception("ExitError");
		}
		
		bool optOutStatus = false;							//< Crittercism으로 보낼 통계 정보를 Opt-Out하려면 "true"로 설정함
		bool shouldCollectLogcat = false;					//< Logcat 정보를 로드하기 원하는 경우 "true"로 설정 > NoPermissionException 발생
		string customVersionName = string.Empty;			//< 앱을 Crittercism으로 식별하는데 도움을 주는 버전 값

		Debug.Log("SetConfig");
		mCrittercismsPlugin.CallStatic("SetConfig", optOutStatus, shouldCollectLogcat, customVersionName);

		Debug.Log("Init");
		// InitComplete below is the method name passed here for the completion callback.
		mCrittercismsPlugin.CallStatic("Init", _curActivity, appID, "__PriveLioPlatform__", "InitComplete");
		mCrittercismsPlugin.CallStatic("EnableDebugLog", false);
	}
    #endregion Crittercism 유니티 Android Plugin 연동
	
	#region UnityEngine
	
 	void Awake()
	{
		Debug.Log("CrittercismHelper.Awake");
		
		Crittercism_EnableWithAppID(android.appID);
	
		AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(_OnUnresolvedExceptionHandler);
		
		Application.RegisterLogCallback(new Application.LogCallback(_OnDebugLogCallbackHandler));
		
		// Set last, so the log handler ignores exceptions until both hooks are registered.
		_IsUnityPluginInited = true;
	}
	#endregion UnityEngine
	
    #region CallBack Interface
	public void InitComplete(string token)
	{
		Debug.Log("InitComplete : " + token);
	}
	#endregion CallBack Interface

	/// <summary>
	/// Puts the log handler back in case other code registered its own callback, since Unity keeps
	/// one log callback at a time. It does nothing until Awake has set the flag.
	/// </summary>
	public static void Update()
	{
		if (_IsUnityPluginInited) {
			Application.RegisterLogCallback( new Application.LogCallback(_OnDebugLogCallbackHandler) );
		}
	}

	#region Support
	/// <summary>
	/// Null or empty text becomes an empty string, so the plugin never receives null. Other text is
	/// URL-escaped.
	/// </summary>
	static string _EscapeString(string text)
	{
		if (String.IsNullOrEmpty(text))
		{
			text = string.Empty;	
		}
		else 
		{
			text = WWW.EscapeURL(text);
		}
		
		return text;
	}
	#endregion Support

	#region Static Public Interface
	public static void LogHandledException(Exception e)
	{
		// Null is ignored, and plugin failures become warnings rather than being rethrown.
		if (e == null) return;
		
		try
		{
			mCrittercismsPlugin.CallStatic("LogHandledException", e.Source, e.Message, e.StackTrace);
		}
		catch(Exception ex)
		{
			Debug.LogWarning(ex.Message);
		}
	}
	#endregion Static Public Interface
	
	#region CallBack Handler
	private static void _OnUnresolvedExceptionHandler(System.Object sender, UnhandledExceptionEventArgs args)
	{
		if (args == null)
		{
			return;
		}
		
		if (args.ExceptionObject == null)
		{
			return;
		}
	

		try
		{	
			Type objType = args.ExceptionObject.GetType();
			// AppDomain에 존재하는(예외 처리되지 않은) 예외를 처리할 메서드.(일치하는 처리되지 않은 예외값을 저장)
			if (typeof(Exception).IsAssignableFrom(objType))
			{
				Exception exception = (Exception)args.ExceptionObject;
				
				// Stays null off Android or before Awake, so exceptions are dropped here.
				if (mCrittercismsPlugin == null) 
				{
					return;
				}
				
				if (typeof(Exception).IsAssignableFrom(args.ExceptionObject.GetType()))
				{
					try
					{
						Exception e = (Exception)args.ExceptionObject;
					
						// Only terminating exceptions are reported as unhandled. The rest go
						// through the handled-exception path.
						if (args.IsTerminating)
						{
							mCrittercismsPlugin.CallStatic("LogUnhandledException", e.Source, e.Message, e.StackTrace);	
						}
						else
						{
							LogHandledException(e);
						}
					}
					catch(Exception ex)
					{
						Debug.LogWarning(ex.Message);
					}
				}
			}
			else
			{
				// Objects thrown that are not Exceptions are only logged in debug builds.
				if (Debug.isDebugBuild == false) return;
					
				Debug.Log("Crittercism: Unknown Exception Type: " + args.ExceptionObject.ToString());
				return;
			}
		}
		catch
		{
			if (Debug.isDebugBuild == false) return;
				
			Debug.Log("Crittercism: Failed to resolve exception");
		}
	}
	
	/// <summary>
	/// Handles unhandled/if not the above resolved exception.
	/// Application 으로 이벤트 Callback Hook 을 걸어 Log 를 가로막는다. 
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="stack">Stack.</param>
	/// <param name="type">Type.</param>
	private static void _OnDebugLogCallbackHandler(string name, string stack, LogType type)
	{
		Debug.Log("_OnDebugLogCallbackHandler");
		if (type == LogType.Exception || type == LogType.Assert)
		{
			if (_IsUnityPluginInited == false) return;
			
			name = _EscapeString(name);
			stack = _EscapeString(stack);
			
			if (mCrittercismsPlugin == null) 
			{ 
				return;
			}
			
			try
			{
				// The escaped name goes in as both source and message, because a log entry has no
				// separate source.
				mCrittercismsPlugin.CallStatic("LogUnhandledException", name, name, stack);
			}
			catch(Exception ex)
			{
				Debug.LogWarning(ex.Message);
			}
		}
	}
	#endregion CallBack Handler
}
