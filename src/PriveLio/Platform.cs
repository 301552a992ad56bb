/*
 * Static entry point for platform services: configuration through Info, lazily built achievement
 * and leaderboard lists, social login with optional wallet loading, native alert and prompt
 * dialogs, and UI calls forwarded to PlatformUI.Instance. InitSocialPlatform picks Social.Active
 * from the configured platform and authenticates. When asked, it then loads the wallet before
 * reporting. SafeCallback lets callers pass null callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms.Scoreoid;

namespace PriveLio
{
	/// 플랫폼 기능 모음: 설정, 소셜 로그인, 지갑, 시스템 알림, 플랫폼 UI.
	public static class Platform
	{
		static GameObject _holder;
		static List<AchievementDescription> _achievements;
		static List<Leaderboard> _leaderboards;

		public static PlatformInfo Info
		{
			get { return PlatformInfo.Instance; }
		}

		/// 플랫폼 컴포넌트(PlatformUI 등)를 담는 GameObject
		public static GameObject Holder
		{
			get
			{
				// Made on first use, and made again if the object was destroyed, since a destroyed
				// Unity object compares equal to null.
				if (_holder == null)
					_holder = new GameObject("__PriveLioPlatform__");
				return _holder;
			}
		}

		public static List<AchievementDescription> achievements
		{
			get
			{
				// Copied from Info once; later changes to this list do not touch
				// Info.achievements.
				if (_achievements == null)
					_achievements = new List<AchievementDescription>(Info.achievements);
				return _achievements;
			}
		}

		public static List<Leaderboard> leaderboards
		{
			get
			{
				if (_leaderboards == null)
				{
					// Built once from Info, giving each board only its id and title.
					_leaderboards = new List<Leaderboard>();
					foreach (PlatformInfo.LeaderboardInfo info in Info.leaderboards)
					{
						Leaderboard lb = new Leaderboard();
						lb.id = info.id;
						lb.SetTitle(info.title);
						_leaderboards.Add(lb);
					}
				}
				return _leaderboards;
			}
		}

		/// Info.socialPlatform 으로 로그인하고, loadWallet 이면 지갑을 만들어 읽습니다. callback 은 로그인 결과.
		public static void InitSocialPlatform(bool loadWallet, Action<bool> callback)
		{
			SocialPlatforms.platformID = Info.socialPlatform;
			// The wallet instance is made before login so the done handler can load it.
			if (loadWallet)
				Wallet.instance = WalletInstance.Create();
			// Reports the login result, not the wallet's; with loadWallet it waits for the wallet
			// load, and a failed load is only logged.
			Action<bool> done = (bool success) =>
			{
				Debug.Log("Platform : " + Info.socialPlatform + " authenticated : " + success);
				if (!loadWallet)
				{
					SafeCallback(callback, success);
					return;
				}
				Wallet.instance.LoadAsync((bool loaded) =>
				{
					if (!loaded)
						Debug.LogError("Platform : Wallet loading failed");
					SafeCallback(callback, success);
				});
			};
			switch (Info.socialPlatform)
			{
				case SocialPlatforms.PlatformID.PlayerPrefs:
					Social.Active = PPrefs.PPrefsSocialPlatform.Instance;
					break;
				case SocialPlatforms.PlatformID.Scoreoid:
					Social.Active = ScoreoidSocialPlatform.Instance;
					break;
				// done runs at once with false, so the callback can fire before this method
				// returns.
				default:
					// Facebook, GameCenter, GameCircle: not in this build; the local wallet still loads
					Debug.LogError("Platform : " + Info.socialPlatform + " is not supported on this build");
					done(false);
					return;
			}
			Social.Active.Authenticate(Social.localUser, done);
		}

		/// title, message, ok, cancel 은 문자열 ID. cancel 이 null 이면 확인 버튼만.
		public static void SystemAlert(string title, string message, string ok, string cancel, Action<bool> callback)
		{
			// Each string is looked up by ID; a null cancel stays null rather than being looked
			// up.
			DeviceDialog.Alert(Locale.GetString(title), Locale.GetString(message), Locale.GetString(ok),
				cancel == null ? null : Locale.GetString(cancel), callback);
		}

		/// 취소하면 null
		public static void SystemPrompt(string title, string message, string defaultText, Action<string> callback)
		{
			DeviceDialog.Prompt(Locale.GetString(title), Locale.GetString(message), defaultText, callback);
		}

		public static void ShowAchievementUI(Action onClose)
		{
			PlatformUI.Instance.ShowAchievementUI(onClose);
		}

		public static void ShowLeaderboardUI(Action onClose)
		{
			PlatformUI.Instance.ShowLeaderboardUI(onClose);
		}

		public static void ShowPopupLeaderboardUI(bool show)
		{
			PlatformUI.Instance.ShowPopupLeaderboardUI(show);
		}

		public static void ShowStoreUI(Action onClose, ShopItem.Category category)
		{
			PlatformUI.Instance.ShowStoreUI(onClose, category);
		}

		public static void SafeCallback<T>(this Action<T> callback, T arg)
		{
			if (callback != null)
				callback(arg);
		}

		public static void SafeCallback(this Action callback)
		{
			if (callback != null)
				callback();
		}
	}
}
