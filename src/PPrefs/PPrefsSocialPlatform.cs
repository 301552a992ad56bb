/*
 * Keeps a local social platform in PlayerPrefs: achievements and score boards are saved through
 * PlayerPrefsSerializer, checked against Platform.achievements and Platform.leaderboards, and
 * answered through Platform.SafeCallback. Authenticate signs in the device user at once, so
 * localUser carries the id that scores are saved with.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using PriveLio;

namespace PPrefs
{
	/// PlayerPrefs 에 업적("achieve_<id>")과 점수("scores_<board>")를 두는 로컬 플랫폼.
	/// 이 플랫폼이 Social.Active 일 때 기록이 바뀌면 NeedsOnlineSync 가 켜지고, 온라인 플랫폼이 올린 뒤 끕니다.
	public class PPrefsSocialPlatform : Singleton<PPrefsSocialPlatform>, ISocialPlatform
	{
		LocalUser _localUser;

		public bool NeedsOnlineSync
		{
			// Kept in PlayerPrefs rather than a field so it survives a restart; any value but 1,
			// or no key, reads as false.
			get { return PlayerPrefs.GetInt("PPrefs.NeedsOnlineSync") == 1; }
			set { PlayerPrefs.SetInt("PPrefs.NeedsOnlineSync", value ? 1 : 0); }
		}

		public ILocalUser localUser
		{
			get
			{
				if (_localUser == null)
					_localUser = new LocalUser();
				return _localUser;
			}
		}

		/// 기기의 사용자로 바로 로그인합니다.
		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			LocalUser me = (LocalUser)localUser;
			me.SetUserID(SystemInfo.deviceUniqueIdentifier);
			me.SetUserName(SystemInfo.deviceName);
			me.SetAuthenticated(true);
			Platform.SafeCallback(callback, true);
		}

		public void LoadFriends(ILocalUser user, Action<bool> callback)
		{
			Debug.LogWarning("Friends is not implemented");
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> users = new List<IUserProfile>();
			// Only the local user can be found, so other ids are dropped and the array may be
			// empty.
			if (Array.IndexOf(userIDs, localUser.id) >= 0)
				users.Add(localUser);
			Platform.SafeCallback(callback, users.ToArray());
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			foreach (AchievementDescription desc in Platform.achievements)
			{
				// Achievements never reported have no key and are left out of the array.
				if (PlayerPrefs.HasKey("achieve_" + desc.id))
					list.Add(PlayerPrefsSerializer.Load<Achievement>("achieve_" + desc.id));
			}
			Platform.SafeCallback(callback, list.ToArray());
		}

		public void ReportProgress(string id, double progress, Action<bool> callback)
		{
			AchievementDescription desc = Platform.achievements.Find(d => d.id == id);
			if (desc == null)
			{
				Debug.LogError("Achievement ID not found :" + id);
				Platform.SafeCallback(callback, false);
				return;
			}

			string key = "achieve_" + id;
			// A first report starts from a new entry at zero percent, not completed, with the
			// description's hidden flag.
			Achievement achieve = PlayerPrefs.HasKey(key) ? PlayerPrefsSerializer.Load<Achievement>(key) : new Achievement(id, 0.0, false, desc.hidden, DateTime.Now);
			// Progress never goes down: with 50 stored, a report of 30 changes nothing but still
			// answers true; a report of 100 marks it completed.
			if (achieve.percentCompleted <= progress)
			{
				if (progress >= 100.0)
					achieve.SetCompleted(true);
				achieve.SetLastReportedDate(DateTime.Now);
				achieve.percentCompleted = progress;
				PlayerPrefsSerializer.Save(key, achieve);
				if (Social.Active == this)
					NeedsOnlineSync = true;
			}
			Platform.SafeCallback(callback, true);
		}

		/// 보드마다 높은 점수 순으로 모두 둡니다.
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			List<Score> scores = new List<Score>(LoadBoard(board));
			scores.Add(new Score(board, score, localUser.id, DateTime.Now, string.Format("{0:N0}", score), 0));
			// Sorted by value, highest first, then ranked from 1; values 300 then 500 become 500
			// at rank 1, 300 at rank 2.
			scores.Sort((s1, s2) => s2.value.CompareTo(s1.value));
			for (int i = 0; i < scores.Count; i++)
				scores[i].SetRank(i + 1);
			PlayerPrefsSerializer.Save("scores_" + board, scores.ToArray());
			if (Social.Active == this)
				NeedsOnlineSync = true;
			Platform.SafeCallback(callback, true);
		}

		Score[] LoadBoard(string board)
		{
			// A null load becomes an empty board, so callers never get null.
			return PlayerPrefsSerializer.Load<Score[]>("scores_" + board) ?? new Score[0];
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			Platform.SafeCallback(callback, (IScore[])LoadBoard(leaderboardID));
		}

		/// 시간 범위 안의 점수에서 range 만큼. 내 점수는 그중 가장 높은 것.
		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			Leaderboard lb = (Leaderboard)board;
			DateTime since = DateTime.MinValue;
			// AllTime keeps MinValue, so nothing is filtered out; Week reaches back seven days
			// from midnight today.
			if (lb.timeScope == TimeScope.Today)
				since = DateTime.Today;
			else if (lb.timeScope == TimeScope.Week)
				since = DateTime.Today.AddDays(-7);

			// The stored board is already highest first, so the filter keeps that order and ranks
			// are renumbered within the scope.
			List<Score> scores = new List<Score>(LoadBoard(lb.id)).FindAll(s => s.date >= since);
			for (int i = 0; i < scores.Count; i++)
				scores[i].SetRank(i + 1);
			lb.SetMaxRange((uint)scores.Count);
			if (scores.Count > 0)
				lb.SetLocalUserScore(scores[0]);
			// range.from is 1-based: from 1, count 10 over 4 scores takes indexes 0 to 3; a start
			// past the end gives no scores.
			int from = Mathf.Clamp(lb.range.from - 1, 0, scores.Count);
			lb.SetScores(scores.GetRange(from, Mathf.Min(lb.range.count, scores.Count - from)).ToArray());

			// Only the title comes from the configured board; an unknown id leaves it unchanged.
			Leaderboard template = Platform.leaderboards.Find(l => l.id == lb.id);
			if (template != null)
				lb.SetTitle(template.title);
			Platform.SafeCallback(callback, true);
		}

		public bool GetLoading(ILeaderboard board)
		{
			return false;
		}
	}
}
