using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using eDriven.Networking.Rpc;
using UnityEngine;
using UnityEngine.SocialPlatforms.Facebook;
using Xunit;

namespace PriveLio.Tests
{
	/// Ads, crash reporting and the developer screen through the Player; the Android plugins' stand-ins log what
	/// reaches them.
	public class AdsCrashRestTests
	{
		/// <summary>
		/// Key-config JSON in which only ADLIB_ID (English locale, Android) carries the given key,
		/// ADAM_ID's Android key is "adam" and the other four ids are empty objects; Keys("k") is
		/// the config whose AdLib key is "k". It serves both as cached prefs and as a server reply.
		/// </summary>
		internal static string Keys(string adlib) => "{\"ADLIB_ID\":{\"localeKeys\":[{\"locale\":\"EN\",\"key\":{\"Android\":\"" + adlib
			+ "\"}}]},\"ADAM_ID\":{\"Android\":\"adam\"},\"ADCUBE_ID\":{},\"ADMOB_ID\":{},\"CAULY_ID\":{},\"NAVER_ID\":{}}";

		[Fact]
		public void StartLoadsCachedAdKeysAndHooksTheCrashReporter(){
			var run = new PlayerRun();
			// JsonConvert.ToString turns the config into one quoted, escaped JSON string, so
			// AdlibrKeys holds the config text itself as its value.
			File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), "{\"AdlibrKeys\":" + Newtonsoft.Json.JsonConvert.ToString(Keys("cached")) + "}");
			// Carriage returns are dropped so that the multi-line expectations, written with \n,
			// match on any platform.
			var output = run.Run("wait 3").Replace("\r", "");
			Assert.Contains("LoadFromString : " + Keys("cached"), output);
			Assert.DoesNotContain("No AdLib Key exist", output);
			Assert.DoesNotContain("ADLIB_ID is not set", output);
			Assert.Contains("[AdlibBind] Init key cached app ids", output);
			Assert.Contains("CrittercismHelper.Awake", output);
			Assert.Contains("[Crittercism] Init app crittercism-app-id", output);
			// The pattern wants InitComplete followed by exactly 32 lowercase hex digits, alone on
			// its line.
			Assert.Matches("\nInitComplete : [0-9a-f]{32}\n", output);
			// The \n inside the expected text checks order: the debug-log handler line must come
			// straight after the authentication line.
			Assert.Contains("SocialPlatform authenticated : True\n_OnDebugLogCallbackHandler", output);
		}

		[Fact]
		public void TestScreenBannerButtonsReachTheAdPluginAndTheInterstitialCallsBackWhenClosed(){
			// Each gui command names a test-screen button; the checks below rely on the output of
			// each command appearing right after its echoed "> command" line.
			var output = new PlayerRun { Args = "--test-screen" }.Run("wait 3", "gui Destroy Banner", "gui Create Banner",
				"gui Interstitial Banner", "wait 1", "gui JavaClass Not Found Exception", "wait 1", "show").Replace("\r", "");
			// Each banner button's plugin line must sit between its own echo and the next one, so
			// a late or missing call fails here.
			Assert.Contains("> gui Destroy Banner\n[AdlibBind] banner removed\n> gui Create Banner\n[AdlibBind] banner shown at the bottom\n", output);
			// The interstitial is shown only after the loaded callback reports true, which happens
			// during the following wait.
			Assert.Contains("> wait 1\nAdlibHelper.adlibInterstitialLoaded:true\n[AdlibBind] interstitial shown\n", output);
			Assert.Contains("AdlibHelper.adlibInterstitialClosed\ninterstital ad closed\n", output);
			Assert.Contains("debug: ", output);
			// Only the text between the first and second "debug: " is searched, so the exception
			// must reach the debug log printed by show, not just the console.
			Assert.Contains("Exception] UnityEngine.AndroidJavaException: java.lang.ClassNotFoundException: com.dddd.player.udi", output.Split("debug: ")[1]);
		}

		[Fact]
		public void AnExceptionTheEngineLogsReachesTheCrashServiceAsUnhandled(){
			var run = new PlayerRun();
			var old = new LevelRecords();
			for (int i = 0; i < 7; i++) old.list.Add(new LevelRecord { locked = false, best = 1 });
			// Seven unlocked records with best 1 are written where the Player reads
			// Special_records.xml before it starts; the check asserts the save succeeded.
			Assert.True(TableRecord.SaveRecord(run.DataDir + "//Special_records.xml", old, true, true, false));
			var output = run.Run("wait 1");
			// The \1 back-reference demands the same text in the second and third fields, and the
			// stack field must mention DataMigration.
			Assert.Matches("\\[Crittercism\\] unhandled exception \\| (.+) \\| \\1 \\| .*DataMigration", output);
		}

		[Fact]
		public void TestScreenButtonsDoWhatTheySay(){
			var output = new PlayerRun { Args = "--test-screen" }.Run("wait 3", "gui Get GameMoney 1000", "gui Store", "wait 1", "show",
				"gui Null Reference", "show", "gui PopupLeaderboard", "wait 1", "show", "gui Coroutine Custom Exception", "gui Flurry LogEvent",
				"gui KakaoAvail?", "gui IsRich?", "gui Facebook PublishInstall?", "gui Assert Fail", "show").Replace("\r", "");
			// shows[n] holds the nth show's output plus everything the later commands print up to
			// the next show, so shows[3] covers the leaderboard popup and the six buttons after
			// it.
			var shows = output.Split("> show");
			// The store label must read 1,000 with the thousands separator after the money button.
			Assert.Contains("store_inventoryMoney \"1,000\"", shows[1]);
			Assert.Contains("> gui Null Reference\nException: System.NullReferenceException", output);
			Assert.Contains("Exception] System.NullReferenceException: Object reference not set", shows[2].Split("debug: ")[1]);
			Assert.Contains("battery/4 [rank_battery_on]", shows[3]);
			Assert.Contains("battery/5 [rank_battery_off]", shows[3]);
			Assert.Contains("Exception: System.Exception: Custom Coroutine Exception", shows[3]);
			Assert.Contains("[Flurry] Test_Event_Timed (timed) param3=value3, param4=value4", shows[3]);
			Assert.Contains("KakaoAvail:False", shows[3]);
			Assert.Contains("UncleBill.IsRich? False", shows[3]);
			Assert.Contains("[Facebook] init publishInstall=True", shows[3]);
			Assert.Contains("Exception: System.Exception: Assert Fail : Assertion Test", shows[3]);
			// The assertion failure must also reach the debug log printed by the final show.
			Assert.Contains("Exception] System.Exception: Assert Fail : Assertion Test", shows[4].Split("debug: ")[1]);
		}
	}

	/// A small HTTP server on 127.0.0.1 that records each request as "METHOD url | auth | type | body".
	sealed class LocalServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;
		public readonly List<string> Seen = new List<string>();
		public int Status = 200;
		public string Reply = "ok";

		public LocalServer(){
			// Port 0 lets the OS pick a free port; the probe is stopped at once so HttpListener
			// can bind that same port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			// Serves requests on a background task until Dispose closes the listener;
			// GetContextAsync then throws and the loop returns.
			Task.Run(async () => {
				while (true){
					HttpListenerContext c;
					try { c = await listener.GetContextAsync(); } catch { return; }
					var r = c.Request;
					// Seen is filled on the server's thread; each entry is method, raw URL with
					// its query, Authorization, content type and body, with absent parts left
					// empty.
					lock (Seen) Seen.Add(r.HttpMethod + " " + r.RawUrl + " | " + r.Headers["Authorization"] + " | " + r.ContentType + " | " + new StreamReader(r.InputStream).ReadToEnd());
					// Status and Reply are read per request, so a test can change them between
					// calls and the next request gets the new values.
					c.Response.StatusCode = Status;
					var b = Encoding.UTF8.GetBytes(Reply);
					c.Response.OutputStream.Write(b, 0, b.Length);
					c.Response.Close();
				}
			});
		}

		public void Dispose(){ listener.Close(); }
	}

	/// BMRestKit against a local server (HttpConnector's base URL pointed at it).
	public class RestKitTests
	{
		[Fact]
		public void RestKitSendsRequestsAndHandsFaultsOnAsFBError(){
			using (var server = new LocalServer()){
				// BaseUrl is static, so it stays at this server for every later call until
				// reassigned, as the fault step below does.
				HttpConnector.BaseUrl = server.Url;
				var kit = new BMRestKit();
				kit.setBasicAuthInfo("id", "pw");
				object got = null;
				// The space in "a b" is sent as "+" in the query; got is already set on the next
				// line because the connector finishes before get returns.
				kit.get("users", new Dictionary<string, object>{ { "name", "a b" } }, r => got = r);
				Assert.Equal("ok", got);
				kit.post("users", new Dictionary<string, object>{ { "x", "1" }, { "y", "&" } }, r => got = r);
				// The GET has no body, so no content type is sent; the POST body is form-encoded
				// with "&" escaped as %26.
				Assert.Equal(new[]{ "GET /users?name=a+b | Basic aWQ6cHc= |  | ",
					"POST /users | Basic aWQ6cHc= | application/x-www-form-urlencoded | x=1&y=%26" }, server.Seen);

				// Nothing is expected to listen on port 1, so the connection fails, the
				// connector's fault path runs and the kit hands the error on as an FBError with a
				// non-empty message.
				HttpConnector.BaseUrl = "http://127.0.0.1:1/";
				kit.get("users", r => got = r);
				Assert.False(string.IsNullOrEmpty(Assert.IsType<FBError>(got).error.message));
			}
		}

		[Fact]
		public void RestKitBuildsQueriesAndBodies(){
			using (var server = new LocalServer()){
				HttpConnector.BaseUrl = server.Url;
				var kit = new BMRestKit();
				object got = null;
				// With a query already in the path, parameters are joined to it with "&"; the
				// expected URL has q with "=" escaped as %3D, and no n.
				kit.get("find?all=1", new Dictionary<string, object>{ { "n", 5 }, { "q", "x=y" } }, r => got = r);
				kit.get("plain", r => got = r);
				// The content type stays for every later call (PUT, DELETE, POST), yet the bodies
				// are still form-encoded, as the expected entries show.
				kit.setContentType("application/json");
				kit.put("item/1", new Dictionary<string, object>{ { "v", "a b" }, { "n", 5 } }, r => got = r);
				// DELETE sends its parameters as a body rather than a query.
				kit.delete("item/1", new Dictionary<string, object>{ { "why", "old" } }, r => got = r);
				server.Status = 500;
				kit.post("broken", r => got = r);
				Assert.Equal(new[]{ "GET /find?all=1&q=x%3Dy |  |  | ", "GET /plain |  |  | ",
					"PUT /item/1 |  | application/json | v=a+b&n=5", "DELETE /item/1 |  | application/json | why=old",
					"POST /broken |  | application/json | " }, server.Seen);
				// The fault text starts with the numeric status, so a 500 reply yields a message
				// beginning "500".
				Assert.StartsWith("500", Assert.IsType<FBError>(got).error.message);
			}
		}
	}

	/// AdlibHelper's and CrittercismHelper's rules in this process; the key download goes to a local server.
	[Collection("Game in process")]
	public class AdsCrashInProcessTests
	{
		/// <summary>
		/// Points the in-process game's data at a fresh temp folder unless one is already set; it
		/// runs before the first test of this class.
		/// </summary>
		static AdsCrashInProcessTests(){
			if (Environment.GetEnvironmentVariable("PRIVELIO_DATA") == null)
				Environment.SetEnvironmentVariable("PRIVELIO_DATA", Path.Combine(Path.GetTempPath(), "privelio-test-" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>
		/// The object stays inactive while the two flags are set, so the component's Awake, run on
		/// SetActive(true), already sees them.
		/// </summary>
		static AdlibHelper Helper(bool update = false, bool dontCache = false){
			var go = new GameObject("AdlibTest");
			go.SetActive(false);
			var h = go.AddComponent<AdlibHelper>();
			h.updateKeyConfig = update;
			h.dontCacheKeyConfig = dontCache;
			go.SetActive(true);
			return h;
		}

		// the engine's Destroy, done at the end of a frame
		static void Gone(GameObject go){ UnityEngine.Object.Destroy(go); EngineHost.Step(0); }

		/// <summary>
		/// Runs at most 300 frames of 1/60 s, about 5 s of game time, sleeping 5 ms before each so
		/// a background download can finish; it stops early once until() holds.
		/// </summary>
		static void Frames(Func<bool> until){
			for (int i = 0; i < 300 && !until(); i++){ Thread.Sleep(5); EngineHost.Step(1 / 60f); }
		}

		/// <summary>
		/// ADLIB_ID of the helper the last Update call ran, read before that helper is destroyed.
		/// </summary>
		static string loaded;

		// Starts a helper with cached keys "old" and the next update at `due`; hours to the update it then scheduled.
		static double Update(LocalServer server, double due, bool dontCache = false){
			PlayerPrefs.SetString("AdlibrKeys", AdsCrashRestTests.Keys("old"));
			// Stored with the current culture's format and read back with DateTime.Parse at the
			// end, so both sides use the same culture.
			string was = DateTime.UtcNow.AddHours(due).ToString();
			PlayerPrefs.SetString("AdlibrKeysUpdate", was);
			var h = Helper(true, dontCache);
			// Waits until the helper writes a new due time; if it never does, all 300 frames run
			// and the old time is measured.
			Frames(() => PlayerPrefs.GetString("AdlibrKeysUpdate") != was);
			loaded = h.ADLIB_ID;
			Gone(h.gameObject);
			// Hours from now to the stored due time; a due time 25 hours ahead, read a moment
			// later, gives just under 25.
			return (DateTime.Parse(PlayerPrefs.GetString("AdlibrKeysUpdate")) - DateTime.UtcNow).TotalHours;
		}

		[Fact]
		public void KeyFileIsDownloadedWhenDueAndTheNextUpdateScheduled(){
			using (var server = new LocalServer()){
				WWW.BaseUrl = server.Url;
				try {
					server.Reply = AdsCrashRestTests.Keys("new");
					// Due an hour ago, so the file is downloaded and the next update lands about
					// 25 hours on.
					Assert.InRange(Update(server, -1), 24.9, 25);
					Assert.Equal(new[]{ "GET /api/config/adlibr/adlibr.com.privelio.dotflow.json |  |  | " }, server.Seen);
					Assert.Equal(server.Reply, PlayerPrefs.GetString("AdlibrKeys"));
					Assert.Equal("new", loaded);
					// Due in three hours, so nothing is downloaded (Seen stays at one) and the
					// schedule stays about three hours out.
					Assert.InRange(Update(server, 3), 2.9, 3);
					Assert.Single(server.Seen);
					// With dontCacheKeyConfig the file is fetched although it is not due; that is
					// the second of the three requests counted at the end.
					Assert.InRange(Update(server, 3, true), 24.9, 25);
					server.Status = 404;
					// A 404 keeps the cached "old" keys and sets the next try between 5.9 and 7
					// hours on.
					Assert.InRange(Update(server, -1), 5.9, 7);
					Assert.Equal(AdsCrashRestTests.Keys("old"), PlayerPrefs.GetString("AdlibrKeys"));
					Assert.Equal("old", loaded);
					Assert.Equal(3, server.Seen.Count);
				} finally { WWW.BaseUrl = null; }
			}
		}

		static AdlibHelper.AdLibLocale.LocalePair Pair(LocaleType l, string key){
			return new AdlibHelper.AdLibLocale.LocalePair { locale = l, key = new AdlibHelper.PlatformID { Android = key } };
		}

		[Fact]
		public void AdlibKeyIsTheStoresElseTheLocalesElseTheFirst(){
			var ids = new AdlibHelper.AdLibLocale { AndroidKR_Tstore = "T", AndroidKR_OllehStore = "O",
				localeKeys = new[]{ Pair(LocaleType.KR, "kr"), Pair(LocaleType.EN, "en") } };
			var store = Platform.Info.storeType;
			var locale = Locale.current;
			try {
				Locale.current = LocaleType.EN;
				Assert.Equal("en", (string)ids);
				Locale.current = LocaleType.KR;
				Assert.Equal("kr", (string)ids);
				ids.localeKeys = new[]{ Pair(LocaleType.EN, "en") };
				// No KR entry left while the locale is KR, so the first entry, "en", is taken.
				Assert.Equal("en", (string)ids);
				ids.localeKeys = new AdlibHelper.AdLibLocale.LocalePair[0];
				// An empty locale list gives "", not null.
				Assert.Equal("", (string)ids);
				Platform.Info.storeType = PlatformInfo.StoreType.Tstore;
				Assert.Equal("T", (string)ids);
				Platform.Info.storeType = PlatformInfo.StoreType.OllehStore;
				Assert.Equal("O", (string)ids);
			} finally { Platform.Info.storeType = store; Locale.current = locale; }
		}

		[Fact]
		public void KeysWrittenBackAsJsonReadBackTheSame(){
			var a = Helper();
			a.LoadFromString(AdsCrashRestTests.Keys("k1"));
			a.NAVER_ID.Android = "naver";
			string json = a.SaveToString();
			var b = Helper();
			b.LoadFromString(json);
			// The saved JSON spans several lines, and NAVER_ID, empty in Keys, round-trips with
			// the value set before saving.
			Assert.Contains("\n", json);
			Assert.Equal("k1", b.ADLIB_ID.ToString());
			Assert.Equal("adam", b.ADAM_ID.ToString());
			Assert.Equal("naver", b.NAVER_ID.ToString());
			Gone(a.gameObject);
			Gone(b.gameObject);
		}

		/// <summary>
		/// Reads AdlibHelper's private static flags; they outlive helper instances, so this test
		/// resets them first.
		/// </summary>
		static FieldInfo Flag(string name){ return typeof(AdlibHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static); }

		[Fact]
		public void BannerWishedBeforeStartWaitsForTheKeys(){
			EngineHost.Step(1 / 60f);
			Flag("initialized").SetValue(null, false);
			Flag("created").SetValue(null, false);
			// Asking for a banner before any helper has started only records the wish: created
			// turns true while nothing is initialized.
			AdlibHelper.createBanner();
			Assert.True((bool)Flag("created").GetValue(null));
			AdlibHelper.destroyBanner();
			Assert.False((bool)Flag("created").GetValue(null));
			AdlibHelper.createBanner();
			var h = Helper();
			// An empty AdLib key leaves the ads uninitialized, checked after the next frame.
			h.LoadFromString(AdsCrashRestTests.Keys(""));
			EngineHost.Step(1 / 60f);
			Assert.False((bool)Flag("initialized").GetValue(null));
			Gone(h.gameObject);
			h = Helper();
			h.LoadFromString(AdsCrashRestTests.Keys("k"));
			// With key "k" the next frame initializes the ads, and the banner wished for earlier
			// is still marked created.
			EngineHost.Step(1 / 60f);
			Assert.True((bool)Flag("initialized").GetValue(null));
			Assert.True((bool)Flag("created").GetValue(null));
			Gone(h.gameObject);
		}

		[Fact]
		public void InterstitialCallbacksReachTheirCallersOnce(){
			var h = AdlibHelper.Instance;
			h.LoadFromString(AdsCrashRestTests.Keys("k"));
			h.ADMOB_INTERSTITIAL_ID = new AdlibHelper.PlatformID();
			var seen = new List<string>();
			// The first load result, false, reaches the caller; the later "true" message does not
			// call it a second time.
			AdlibHelper.LoadAdMobInterstitial(ok => seen.Add("loaded " + ok));
			h.gameObject.SendMessage("adlibInterstitialLoaded", "false");
			h.gameObject.SendMessage("adlibInterstitialLoaded", "true");
			AdlibHelper.ShowAdMobInterstitial(() => seen.Add("closed"));
			// Two closed messages give one "closed", so the close callback runs only once.
			h.gameObject.SendMessage("adlibInterstitialClosed", "");
			h.gameObject.SendMessage("adlibInterstitialClosed", "");
			Assert.Equal(new[]{ "loaded False", "closed" }, seen);
		}

		[Fact]
		public void CrashReporterSendsExceptionsByKindAndDropsTheRest(){
			var go = new GameObject("CrittercismTest");
			go.SetActive(false);
			// The key is given while the object is inactive, so Awake already finds it.
			go.AddComponent<CrittercismHelper>().android = new CrittercismHelper.androidKey();
			go.SetActive(true);
			var logs = new List<string>();
			try {
				// Each log is captured as "type message" to compare what the reporter writes.
				Application.RegisterLogCallback((m, s, t) => logs.Add(t + " " + m));
				var unhandled = typeof(CrittercismHelper).GetMethod("_OnUnresolvedExceptionHandler", BindingFlags.NonPublic | BindingFlags.Static);
				// Null arguments log nothing, as the three expected entries show.
				unhandled.Invoke(null, new object[]{ null, null });
				// IsTerminating true logs an unhandled exception, false a handled one, and a
				// thrown object that is not an Exception logs "Unknown Exception Type";
				// LogHandledException(null) adds nothing.
				unhandled.Invoke(null, new object[]{ null, new UnhandledExceptionEventArgs(new Exception("ending"), true) });
				unhandled.Invoke(null, new object[]{ null, new UnhandledExceptionEventArgs(new Exception("going on"), false) });
				unhandled.Invoke(null, new object[]{ null, new UnhandledExceptionEventArgs("thrown text", false) });
				CrittercismHelper.LogHandledException(null);
				Assert.Equal(new[]{ "Log [Crittercism] unhandled exception |  | ending | ", "Log [Crittercism] handled exception |  | going on | ",
					"Log Crittercism: Unknown Exception Type: thrown text" }, logs);
			} finally {
				// The callback is unregistered and the object destroyed in finally, so later tests
				// do not feed this list.
				Application.RegisterLogCallback(null);
				Gone(go);
			}
		}
	}
}
