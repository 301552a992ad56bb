using System;
using System.Globalization;
using UnityEngine;

namespace PriveLio.Native
{
	/// 기기 정보. 번들 버전과 ID 는 설정(PlatformInfo)에서 읽습니다.
	public static class AndroidExt
	{
		/// 다른 앱의 음악이 재생 중인지 (Android 에서만 알 수 있음)
		public static bool IsMusicPlaying()
		{
			if (Application.platform != RuntimePlatform.Android)
				return false;
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject audio = activity.Call<AndroidJavaObject>("getSystemService", "audio"))
				return audio.Call<bool>("isMusicActive");
		}

		/// ISO 639-1 언어 코드
		public static string GetCurrentLocaleID()
		{
			return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		}

		public static string GetBundleVersion()
		{
			return Platform.Info.bundleVersion;
		}

		public static string GetBundleIdentifier()
		{
			return Platform.Info.bundleIdentifier;
		}

		public static bool CanOpenURL(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri);
		}
	}
}
