// Stand-in for Unity's Social: every call goes to Social.Active (the engine is not available here).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		// set by the game (Platform.InitSocialPlatform); there is no built-in platform here, so null until then
		public static ISocialPlatform Active { get; set; }
		static ISocialPlatform P => Active ?? throw new InvalidOperationException("Social.Active is not set");

		public static ILocalUser localUser => P.localUser;
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => P.LoadUsers(userIDs, callback);
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => P.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => P.LoadAchievements(callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => P.ReportScore(score, board, callback);
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => P.LoadScores(leaderboardID, callback);
		public static ILeaderboard CreateLeaderboard() => P.CreateLeaderboard();
	}
}
