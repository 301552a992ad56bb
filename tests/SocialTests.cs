/*
 * Checks how scores, achievements and sign-in are reported. SocialTests run the Player over a
 * playerprefs.json written by Seeded. Drags turns compact flow strings into touch commands, and
 * the reports are read from the transcript and the saved prefs. ScoreoidTests call the platform in
 * this process instead. Each test gets its own PRIVELIO_DATA folder, and SignIn clears the
 * platform's cached statics before every sign-in. Load, Completed, ServerAchievements and Name
 * turn callback APIs into return values, and Server fills the server's file before its first read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms.Scoreoid;
using Xunit;

namespace PriveLio.Tests
{
	/// The default PlayerPrefs platform, through the Player: reports of a clear and of the data migration.
	public class SocialTests
	{
		/// <summary>
		/// Starter1 holds five flows separated by '/'. Each flow is a chain of two-digit cells, and
		/// together they cover all 25 cells of a 5x5 board. Rec wraps a body in an element named by
		/// its first argument, so Rec with "Record" gives &lt;Record&gt;body&lt;/Record&gt;.
		/// </summary>
		const string Starter1 = "22 23 33 32 31/02 12 11 01 00 10 20 21/13 14 04 03/43 44 34 24/30 40 41 42", Rec = "<{0}>{1}</{0}>";

		/// <summary>
		/// Each flow becomes one touch: down on its first cell, a drag through each later cell in
		/// order, and up on the last. "23" becomes Cell_2_3, first digit first.
		/// </summary>
		static IEnumerable<string> Drags(string flows){
			foreach (var flow in flows.Split('/')){
				var cells = flow.Split(' ').Select(c => "Cell_" + c[0] + "_" + c[1]).ToList();
				yield return "down " + cells[0];
				foreach (var c in cells.Skip(1)) yield return "drag " + c;
				yield return "up " + cells.Last();
			}
		}

		/// Starter levels 2..40 already solved perfectly (best 1), as kept by an earlier play.
		static PlayerRun Seeded(Dictionary<string, object> more){
			var run = new PlayerRun();
			// Range(2, 39) yields levels 2 through 40. Each one gets best 1, unlocked, with no
			// solution used.
			var prefs = Enumerable.Range(2, 39).ToDictionary(i => "lvl_Starter_" + i, i => (object)string.Format(Rec, "Record", "<best>1</best><locked>false</locked><solution>false</solution>"));
			// Entries from more are written last, so they can override a seeded level.
			foreach (var kv in more) prefs[kv.Key] = kv.Value;
			File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), JsonConvert.SerializeObject(prefs));
			return run;
		}

		[Fact]
		public void APerfectClearReportsTheReachedAchievementsKeepsThemAndFlagsTheRecords(){
			// The DataMigrationVersion entry is what sets this apart from the next test. That test
			// seeds no such entry, and start-up itself reports from the kept records.
			var run = Seeded(new Dictionary<string, object>{ { "DataMigrationVersion", "Dot Flow v1.0.0" } });
			// Level 1 is solved in exactly its five drags, which makes all 40 starter levels
			// perfect.
			var output = run.Run(new[]{ "wait 3", "click PlayGame", "click Package_Starter", "click Level_1" }.Concat(Drags(Starter1)).Concat(new[]{ "wait 1" }).ToArray());
			Assert.Contains("Platform : PlayerPrefs authenticated : True", output);
			foreach (var id in new[]{ "clear_10", "perfect_40", "Starter_clear", "Starter_perfect" })
				Assert.Contains("ReportScore : " + id + "  Result : True", output);
			Assert.DoesNotContain("clear_60", output);
			var prefs = run.File("playerprefs.json");
			// The achievement is saved as a JSON string inside the prefs JSON, hence the escaped
			// quotes around m_Completed.
			Assert.Matches("\"achieve_Starter_perfect\": \".*\\\\\"m_Completed\\\\\":true", prefs);
			// The next sign-in to Scoreoid clears this flag; see
			// SignInSyncsWhatThePlayerPrefsPlatformKept.
			Assert.Contains("\"PPrefs.NeedsOnlineSync\": 1", prefs);
			Assert.Contains("<countClear>40</countClear><countPerfect>40</countPerfect><scoreCurrent>40</scoreCurrent><isClear>true</isClear><isPerfect>true</isPerfect>", prefs);
		}

		[Fact]
		public void TheDataMigrationReportsWhatTheKeptRecordsReached(){
			// Level 1 is kept with best 6. The package record has 40 clears but 39 perfects, with
			// neither flag set.
			var run = Seeded(new Dictionary<string, object>{ { "lvl_Starter_1", string.Format(Rec, "Record", "<best>6</best><locked>false</locked><solution>false</solution>") },
				{ "pkg_Starter", string.Format(Rec, "PackageRecordData", "<countClear>40</countClear><countPerfect>39</countPerfect><scoreCurrent>40</scoreCurrent><isClear>false</isClear><isPerfect>false</isPerfect><page>0</page>") } });
			var output = run.Run("wait 3");
			Assert.Contains("ReportScore : Starter_clear  Result : True", output);
			// 40 clears reach clear_40 and the package clear. 39 perfects reach no perfect
			// achievement.
			Assert.Contains("ReportScore : clear_40  Result : True", output);
			Assert.DoesNotContain("Starter_perfect", output);
			Assert.DoesNotContain("perfect_40", output);
			// [^\n]* keeps the match on the pkg_Starter line. The migration sets isClear and
			// leaves isPerfect false.
			Assert.Matches("\"pkg_Starter\": \"[^\n]*<isClear>true</isClear><isPerfect>false</isPerfect>", run.File("playerprefs.json"));
		}
	}

	/// The Scoreoid platform. Director.Awake picks the platform by store type (PlayerPrefs for every Android store), so the
	/// Player never starts it; here it signs in as Platform.InitSocialPlatform does when the configuration names it.
	/// Each test is a fresh install (data folder, server, platform statics); a "restart" renews the platform's statics.
	[Collection("Game in process")]
	public class ScoreoidTests : IDisposable
	{
		/// <summary>
		/// Read when the instance is built, before the constructor replaces the variable, so
		/// Dispose can put it back.
		/// </summary>
		readonly string oldData = Environment.GetEnvironmentVariable("PRIVELIO_DATA");
		readonly string data = Path.Combine(Path.GetTempPath(), "privelio-test-" + Guid.NewGuid().ToString("N"));

		public ScoreoidTests(){
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", data);
		}

		/// <summary>
		/// Puts the shared process back on the PlayerPrefs platform for later tests in the
		/// collection.
		/// </summary>
		public void Dispose(){
			Platform.Info.socialPlatform = SocialPlatforms.PlatformID.PlayerPrefs;
			Social.Active = PPrefs.PPrefsSocialPlatform.Instance;
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", oldData);
		}

		/// <summary>
		/// Nulling _instance and _localUser makes the next sign-in act like a fresh app start.
		/// PlayerPrefs and the server file in the data folder are left in place. ok is read as soon
		/// as InitSocialPlatform returns, so a later callback would count as a failure.
		/// </summary>
		static bool SignIn(SocialPlatforms.PlatformID id = SocialPlatforms.PlatformID.Scoreoid){
			typeof(Singleton<ScoreoidSocialPlatform>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ScoreoidSocialPlatform).GetField("_localUser", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Platform.Info.socialPlatform = id;
			bool ok = false;
			Platform.InitSocialPlatform(true, s => ok = s);
			return ok;
		}

		/// <summary>
		/// The cast throws if the active local user is not a Scoreoid one.
		/// </summary>
		static ScoreoidLocalUser Me { get { return (ScoreoidLocalUser)Social.localUser; } }

		/// <summary>
		/// Steps up to ten 1/60 s frames until LoadScores answers. Assert.True on the nullable
		/// fails on false and on no answer. Range(from, count) starts at rank from, so (2, 2) gives
		/// ranks 2 and 3.
		/// </summary>
		static ILeaderboard Load(string board, TimeScope scope, int from, int count){
			var lb = Social.CreateLeaderboard();
			lb.id = board; lb.timeScope = scope; lb.range = new UnityEngine.SocialPlatforms.Range(from, count);
			bool? done = null;
			lb.LoadScores(s => done = s);
			for (int i = 0; i < 10 && done == null; i++) EngineHost.Step(1 / 60f);
			Assert.True(done);
			return lb;
		}

		static string Completed(){
			string ids = null;
			// ids stays null unless the callback runs before the method returns.
			Social.LoadAchievements(a => ids = string.Join(",", a.Where(x => x.completed).Select(x => x.id)));
			return ids;
		}

		static string ServerAchievements(){
			string json = null;
			// This is the raw achievements field of the server record, a JSON string.
			API.getPlayer(Me.id, p => json = (string)p["achievements"]);
			return json;
		}

		static string Name(string userId){
			string name = null;
			Social.LoadUsers(new[]{ userId }, users => name = users[0].userName);
			return name;
		}

		/// Other players' scores on board "1" (difficulty 0), written to the server's file before it is first read.
		void Server(params (string name, long score, int daysAgo)[] scores){
			// Each distinct name becomes player "u"+name with a base64 UTF-16 first_name. Each
			// score gets difficulty 0 and is dated daysAgo days back in UTC.
			Func<string, string> b64 = s => Convert.ToBase64String(Encoding.Unicode.GetBytes(s));
			File.WriteAllText(Path.Combine(data, "scoreoid-server.json"), JsonConvert.SerializeObject(new {
				players = scores.Select(s => s.name).Distinct().Select(n => new Dictionary<string, string>{ { "username", "u" + n }, { "first_name", b64(n) }, { "unique_id", "other" } }),
				scores = scores.Select(s => new Dictionary<string, string>{ { "player", "u" + s.name }, { "score", s.score.ToString() }, { "difficulty", "0" },
					{ "created", DateTime.UtcNow.AddDays(-s.daysAgo).ToString("yyyy-MM-dd HH:mm:ss") } }) }));
		}

		[Fact]
		public void SignInCreatesThePlayerThenFindsItBySavedNameOrDeviceIdWithItsNameAndAchievements(){
			Assert.True(SignIn());
			string id = Me.id;
			Assert.StartsWith("ID", id);
			// Writes a name and a completed clear_10 straight into the server record, for the next
			// sign-in to read back.
			API.updatePlayerField(id, "first_name", "김철수".Base64Encode(Encoding.Unicode), null);
			API.updatePlayerField(id, "achievements", "{\"clear_10\":100.0}", null);

			// After the restart, the same player is found through the id saved under
			// ScoreoidAuthentication.
			Assert.True(SignIn());
			Assert.Equal(id, Me.id);
			Assert.Equal("김철수", Me.userName);
			Assert.Equal("clear_10", Completed());

			// With the saved id gone, sign-in still finds the same player and saves its id again.
			PlayerPrefs.DeleteKey("ScoreoidAuthentication");
			Assert.True(SignIn());
			Assert.Equal(id, Me.id);
			Assert.Equal(id, PlayerPrefs.GetString("ScoreoidAuthentication"));
		}

		[Fact]
		public void ReportsGoToTheServerWithALocalCopyAndTheGameFlagsOnlyWhatSucceeded(){
			Assert.True(SignIn());
			bool? reported = null;
			// The report succeeds, can be read back, keeps a local copy under scores_2 and leaves
			// no pending sync.
			Social.ReportScore(700, "2", s => reported = s);
			Assert.True(reported);
			Assert.Equal(700, Load("2", TimeScope.AllTime, 1, 10).localUserScore.value);
			Assert.True(PlayerPrefs.HasKey("scores_2"));
			Assert.False(PPrefs.PPrefsSocialPlatform.Instance.NeedsOnlineSync);

			// ReportProgressPackage is private, so it is called by reflection. The component sits
			// on an inactive object, so Unity does not run its Awake.
			var report = typeof(DataMigration).GetMethod("ReportProgressPackage", BindingFlags.Instance | BindingFlags.NonPublic);
			var holder = new GameObject("migration");
			holder.SetActive(false);
			var migration = holder.AddComponent<DataMigration>();
			// A new package is built for each report, so the two results stay apart.
			Func<Data.Package> package = () => new Data.Package{ clear = "Special_clear", key = "pkg_test", levelTables = new Data.LevelTables{ levels = new Data.Level[0] } };
			var done = package();
			report.Invoke(migration, new object[]{ done });
			EngineHost.Step(1 / 60f);
			Assert.True(done.record.isClear);
			Assert.Contains("\"Special_clear\":100.0", ServerAchievements());
			Assert.True(PlayerPrefs.HasKey("achieve_Special_clear"));

			// With the data folder pointed at a missing subfolder, the report fails and the
			// package must stay unflagged. Dispose restores the variable.
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", Path.Combine(data, "lost"));
			var failed = package();
			report.Invoke(migration, new object[]{ failed });
			EngineHost.Step(1 / 60f);
			Assert.False(failed.record.isClear);
			UnityEngine.Object.Destroy(holder);
		}

		[Fact]
		public void TestScoreoidApiSeedsAPlayerWhoseScoresShowOnEveryBoardBestFirst(){
			Assert.True(SignIn());
			// This local score gives board 1 two entries once the seeder has run.
			Social.ReportScore(50, "1", null);
			var seeder = new GameObject("seeder").AddComponent<TestScoreoidAPI>();
			EngineHost.Step(1 / 60f);
			UnityEngine.Object.Destroy(seeder.gameObject);
			foreach (var board in new[]{ "1", "2", "3" }){
				var lb = Load(board, TimeScope.AllTime, 1, 10);
				Assert.StartsWith("TestUser", Name(lb.scores[0].userID));
				// Board 1 counts the seeded player and the local one; the other boards count only
				// the seeded player.
				Assert.Equal(board == "1" ? 2u : 1u, lb.maxRange);
			}
			var first = Load("1", TimeScope.AllTime, 1, 10);
			Assert.Equal(new[]{ 1, 2 }, first.scores.Select(s => s.rank));
			Assert.True(first.scores[0].value > first.scores[1].value);
		}

		[Fact]
		public void TimeScopesKeepEachPlayersBestOfTodayTheLastWeekOrAllTime(){
			// Today keeps the 300 and 200 scores dated today. The week adds the 500 from three
			// days ago, but not the 100 from eight days or the 900 from twenty. All time keeps
			// each player's best: 900, 500 and 200. maxRange counts players, not scores.
			Server(("Ann", 900, 20), ("Ann", 300, 0), ("Bob", 500, 3), ("Cy", 200, 0), ("Cy", 100, 8));
			Assert.True(SignIn());
			Func<TimeScope, string> board = scope => {
				var lb = Load("1", scope, 1, 10);
				return lb.maxRange + ":" + string.Join(",", lb.scores.Select(s => Name(s.userID) + s.value));
			};
			Assert.Equal("2:Ann300,Cy200", board(TimeScope.Today));
			Assert.Equal("3:Bob500,Ann300,Cy200", board(TimeScope.Week));
			Assert.Equal("3:Ann900,Bob500,Cy200", board(TimeScope.AllTime));
		}

		[Fact]
		public void RanksCountFromTheRangeStartAndTheLocalUserFallsBackToItsOwnScore(){
			Server(("Ann", 500, 0), ("Bob", 400, 0), ("Cy", 300, 0), ("Di", 200, 0));
			Assert.True(SignIn());
			// Only the better of the two reports, 60, counts. It ranks fifth behind the four
			// server scores.
			Social.ReportScore(40, "1", null);
			Social.ReportScore(60, "1", null);
			// The local score lies outside ranks 2 and 3, so it comes back with its value and id
			// but rank -1. The full page then gives rank 5.
			var page = Load("1", TimeScope.AllTime, 2, 2);
			Assert.Equal("2:Bob400,3:Cy300", string.Join(",", page.scores.Select(s => s.rank + ":" + Name(s.userID) + s.value)));
			Assert.Equal(5u, page.maxRange);
			Assert.Equal((60L, -1, Me.id), (page.localUserScore.value, page.localUserScore.rank, page.localUserScore.userID));
			Assert.Equal(5, Load("1", TimeScope.AllTime, 1, 10).localUserScore.rank);
			// A board with no local score yields value 0, formatted "-", and rank -1.
			var none = Load("3", TimeScope.AllTime, 1, 10);
			Assert.Equal((0L, "-", -1), (none.localUserScore.value, none.localUserScore.formattedValue, none.localUserScore.rank));
		}

		[Fact]
		public void SignInSyncsWhatThePlayerPrefsPlatformKept(){
			// The PlayerPrefs platform keeps these reports locally and flags a pending sync.
			Assert.True(SignIn(SocialPlatforms.PlatformID.PlayerPrefs));
			Social.ReportProgress("perfect_10", 100, null);
			Social.ReportScore(800, "1", null);
			Assert.True(PPrefs.PPrefsSocialPlatform.Instance.NeedsOnlineSync);

			// Switching to Scoreoid uploads the kept achievement and score and clears the flag.
			// The score ranks first because the server holds no other.
			Assert.True(SignIn());
			Assert.False(PPrefs.PPrefsSocialPlatform.Instance.NeedsOnlineSync);
			Assert.Equal("perfect_10", Completed());
			Assert.Contains("\"perfect_10\":100.0", ServerAchievements());
			var lb = Load("1", TimeScope.Today, 1, 10);
			Assert.Equal((800L, 1), (lb.localUserScore.value, lb.localUserScore.rank));
		}

		[Fact]
		public void ACpiRequestGrantsItsRewardOnceAfterTheOtherGameIsInstalledOnThisDevice(){
			Assert.True(SignIn());
			// One request per sign-in. The server afterwards lists the first game as requested.
			ScoreoidSocialPlatform.Instance.RequestCPI("com.first.game", "hint_3");
			Assert.True(SignIn());
			ScoreoidSocialPlatform.Instance.RequestCPI("com.other.game", "hint_3");
			string requests = null;
			API.getPlayer(Me.id, p => requests = (string)p["cpi_info"]);
			Assert.Contains("\"com.first.game\":\"requested\"", requests);
			string own = Platform.Info.bundleIdentifier;
			// With no saved id, signing in under the other game's bundle id finds the same player.
			// The finally restores the id even if sign-in fails.
			Platform.Info.bundleIdentifier = "com.other.game";
			PlayerPrefs.DeleteKey("ScoreoidAuthentication");
			try { Assert.True(SignIn()); } finally { Platform.Info.bundleIdentifier = own; }

			Assert.Equal(0, Wallet.GetItemCount("Hint"));
			// Checked twice, the pending install still grants hint_3's three hints only once, and
			// its key is removed.
			ScoreoidSocialPlatform.Instance.CheckPendingInstall();
			ScoreoidSocialPlatform.Instance.CheckPendingInstall();
			Assert.Equal(3, Wallet.GetItemCount("Hint"));
			Assert.False(PlayerPrefs.HasKey("pending_install"));
		}
	}
}
