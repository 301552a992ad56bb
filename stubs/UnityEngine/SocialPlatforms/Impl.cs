// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl classes (the engine is not available here).
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	[Serializable]
	public class UserProfile : IUserProfile
	{
		protected string m_UserName = "Uninitialized", m_ID = "0";
		/// <summary>
		/// Nothing here reads or sets these two except ToString; Unity's class exposes them as
		/// isFriend and state.
		/// </summary>
		protected bool m_IsFriend;
		protected UserState m_State = UserState.Offline;
		protected Texture2D m_Image;

		public string userName => m_UserName;
		public string id => m_ID;
		public Texture2D image => m_Image;
		public void SetUserName(string name) { m_UserName = name; }
		public void SetUserID(string id) { m_ID = id; }
		public void SetImage(Texture2D image) { m_Image = image; }
		public override string ToString() => m_ID + " - " + m_UserName + " - " + m_IsFriend + " - " + m_State;
	}

	[Serializable]
	public class LocalUser : UserProfile, ILocalUser
	{
		bool m_Authenticated;

		public bool authenticated => m_Authenticated;
		public void SetAuthenticated(bool value) { m_Authenticated = value; }
	}

	/// <summary>
	/// Unlike Unity's class, this has no ReportProgress method to send the progress to the active
	/// platform.
	/// </summary>
	[Serializable]
	public class Achievement : IAchievement
	{
		bool m_Completed, m_Hidden;
		DateTime m_LastReportedDate;

		public Achievement(string id, double percentCompleted, bool completed, bool hidden, DateTime lastReportedDate) {
			this.id = id; this.percentCompleted = percentCompleted; m_Completed = completed; m_Hidden = hidden; m_LastReportedDate = lastReportedDate;
		}
		public Achievement(string id, double percent) : this(id, percent, false, false, DateTime.MinValue) { }
		public Achievement() : this("unknown", 0.0) { }

		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed => m_Completed;
		public bool hidden => m_Hidden;
		public DateTime lastReportedDate => m_LastReportedDate;
		public void SetCompleted(bool value) { m_Completed = value; }
		public void SetHidden(bool value) { m_Hidden = value; }
		public void SetLastReportedDate(DateTime date) { m_LastReportedDate = date; }
		public override string ToString() => id + " - " + percentCompleted + " - " + completed + " - " + hidden + " - " + lastReportedDate;
	}

	[Serializable]
	public class AchievementDescription : IAchievementDescription
	{
		string m_Title, m_AchievedDescription, m_UnachievedDescription;
		bool m_Hidden;
		int m_Points;

		/// <summary>
		/// The image argument is dropped and there is no image property; Unity's class keeps it and
		/// returns it as image.
		/// </summary>
		public AchievementDescription(string id, string title, Texture2D image, string achievedDescription, string unachievedDescription, bool hidden, int points) {
			this.id = id; m_Title = title; m_AchievedDescription = achievedDescription;
			m_UnachievedDescription = unachievedDescription; m_Hidden = hidden; m_Points = points;
		}

		public string id { get; set; }
		public string title => m_Title;
		public string achievedDescription => m_AchievedDescription;
		public string unachievedDescription => m_UnachievedDescription;
		public bool hidden => m_Hidden;
		public int points => m_Points;
		public override string ToString() => id + " - " + title + " - " + achievedDescription + " - " + unachievedDescription + " - " + points + " - " + hidden;
	}

	/// <summary>
	/// Unlike Unity's class, this has no ReportScore method to send the score to the active
	/// platform.
	/// </summary>
	[Serializable]
	public class Score : IScore
	{
		DateTime m_Date;
		string m_FormattedValue, m_UserID;
		int m_Rank;

		public Score(string leaderboardID, long value, string userID, DateTime date, string formattedValue, int rank) {
			this.leaderboardID = leaderboardID; this.value = value; m_UserID = userID; m_Date = date; m_FormattedValue = formattedValue; m_Rank = rank;
		}
		public Score(string leaderboardID, long value) : this(leaderboardID, value, "0", DateTime.Now, "", -1) { }

		public string leaderboardID { get; set; }
		public long value { get; set; }
		public DateTime date => m_Date;
		public string formattedValue => m_FormattedValue;
		public string userID => m_UserID;
		public int rank => m_Rank;
		public void SetRank(int rank) { m_Rank = rank; }
	}

	[Serializable]
	public class Leaderboard : ILeaderboard
	{
		bool m_Loading;
		IScore m_LocalUserScore = new Score("Invalid", 0);
		uint m_MaxRange;
		IScore[] m_Scores = new Score[0];
		string m_Title = "Invalid";

		public Leaderboard() {
			id = "Invalid"; range = new Range(1, 10); userScope = UserScope.Global; timeScope = TimeScope.AllTime;
		}

		// asks the active platform; loading stays true until it calls back
		public void LoadScores(Action<bool> callback) {
			m_Loading = true;
			Social.Active.LoadScores(this, ok => { m_Loading = false; callback?.Invoke(ok); });
		}

		public bool loading => m_Loading;
		public string id { get; set; }
		public UserScope userScope { get; set; }
		public Range range { get; set; }
		public TimeScope timeScope { get; set; }
		public IScore localUserScore => m_LocalUserScore;
		public uint maxRange => m_MaxRange;
		public IScore[] scores => m_Scores;
		public string title => m_Title;
		public void SetLocalUserScore(IScore score) { m_LocalUserScore = score; }
		public void SetMaxRange(uint maxRange) { m_MaxRange = maxRange; }
		public void SetScores(IScore[] scores) { m_Scores = scores; }
		public void SetTitle(string title) { m_Title = title; }
		public override string ToString() => "ID: '" + id + "' Title: '" + m_Title + "' Loading: '" + m_Loading + "' Range: [" + range.from + "," + range.count + "] MaxRange: '" + m_MaxRange + "' Scores: '" + m_Scores.Length + "' UserScope: '" + userScope + "' TimeScope: '" + timeScope + "'";
	}
}
