// Stand-in for the Scoreoid game server and its client API: players and scores kept in memory, saved to scoreoid-server.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.SocialPlatforms.Scoreoid {
	// Players are known by username; every value the server gives is a string, dates "yyyy-MM-dd HH:mm:ss" (UTC).
	public static class API {
		class Server {
			public List<Dictionary<string, string>> players = new List<Dictionary<string, string>>();
			public List<Dictionary<string, string>> scores = new List<Dictionary<string, string>>();
		}
		static Server server;
		static string loadedFrom;

		// loaded on first use (again if the data folder changed)
		static Server Data {
			get {
				string path = Path.Combine(Application.persistentDataPath, "scoreoid-server.json");
				if (server == null || path != loadedFrom) {
					loadedFrom = path;
					server = (File.Exists(path) ? JsonConvert.DeserializeObject<Server>(File.ReadAllText(path)) : null) ?? new Server();
				}
				return server;
			}
		}

		static void Save(){ File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(server)); }

		static string Now(){ return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

		static Dictionary<string, string> Find(string key, string value){
			return Data.players.FirstOrDefault(p => p.ContainsKey(key) && p[key] == value);
		}

		static Hashtable Copy(Dictionary<string, string> d, params string[] skip){
			var h = new Hashtable();
			foreach (var kv in d) if (!skip.Contains(kv.Key)) h[kv.Key] = kv.Value;
			return h;
		}

		public static void getPlayer(string username, Action<Hashtable> callback){
			var p = Find("username", username);
			if (callback != null) callback(p == null ? null : Copy(p));
		}

		public static void getPlayerByUID(string uid, Action<Hashtable> callback){
			var p = Find("unique_id", uid);
			if (callback != null) callback(p == null ? null : Copy(p));
		}

		// the game's client sends the device id as the game encodes it (PriveLio.NativeInterface, which this assembly cannot name)
		static string DeviceId(){
			return (string)Type.GetType("PriveLio.NativeInterface, PriveLio", true).GetMethod("DeviceUniqueIdentifier").Invoke(null, null);
		}

		// the device's id goes with the new player; its shown name starts as the username (Base64 of UTF-16, as the game writes it)
		public static void createPlayer(string username, string platform, string achievements, Action<bool> callback){
			bool ok = !string.IsNullOrEmpty(username) && Find("username", username) == null;
			if (ok) {
				Data.players.Add(new Dictionary<string, string> {
					{ "username", username }, { "first_name", Convert.ToBase64String(Encoding.Unicode.GetBytes(username)) },
					{ "unique_id", DeviceId() }, { "platform", platform }, { "achievements", achievements }, { "created", Now() } });
				Save();
			}
			if (callback != null) callback(ok);
		}

		// answered on the next frame, as over the network (the game shows "loading" until then)
		public static void updatePlayerField(string username, string field, string value, Action<bool> callback){
			var p = Find("username", username);
			if (p != null) { p[field] = value; Save(); }
			if (callback == null) return;
			var reply = new GameObject("_ScoreoidReply");
			reply.AddComponent<Reply>().StartCoroutine(Later(reply, () => callback(p != null)));
		}

		class Reply : MonoBehaviour {
		}

		static IEnumerator Later(GameObject reply, Action answer){
			yield return null;
			Object.Destroy(reply);
			answer();
		}

		public static void createScore(string username, string difficulty, long score, string platform, Action<bool> callback){
			bool ok = Find("username", username) != null;
			if (ok) {
				Data.scores.Add(new Dictionary<string, string> {
					{ "player", username }, { "score", score.ToString(CultureInfo.InvariantCulture) }, { "difficulty", difficulty }, { "platform", platform }, { "created", Now() } });
				Save();
			}
			if (callback != null) callback(ok);
		}

		// scores of a board whose day lies in [start_date, end_date] ("yyyy-MM-dd", null = open), best first
		static IEnumerable<Dictionary<string, string>> Scores(string difficulty, string start_date, string end_date){
			return Data.scores.Where(s => s["difficulty"] == difficulty
					&& (string.IsNullOrEmpty(start_date) || string.CompareOrdinal(s["created"].Substring(0, 10), start_date) >= 0)
					&& (string.IsNullOrEmpty(end_date) || string.CompareOrdinal(s["created"].Substring(0, 10), end_date) <= 0))
				.OrderByDescending(s => long.Parse(s["score"], CultureInfo.InvariantCulture)).ThenBy(s => s["created"], StringComparer.Ordinal);
		}

		// each player's best score only
		static List<Dictionary<string, string>> Best(string difficulty, string start_date, string end_date){
			return Scores(difficulty, start_date, end_date).GroupBy(s => s["player"]).Select(g => g.First()).ToList();
		}

		public static void countBestScores(string difficulty, string start_date, string end_date, Action<uint> callback){
			uint n = (uint)Best(difficulty, start_date, end_date).Count;
			if (callback != null) callback(n);
		}

		// start: rank of the first entry (1 = best); items {"Player": player, "Score": score}
		public static void getBestScores(string difficulty, int start, int limit, string start_date, string end_date, Action<ArrayList> callback){
			var list = new ArrayList();
			foreach (var s in Best(difficulty, start_date, end_date).Skip(Math.Max(start, 1) - 1).Take(limit))
				list.Add(new Hashtable { { "Player", Copy(Find("username", s["player"])) }, { "Score", Copy(s, "player") } });
			if (callback != null) callback(list);
		}

		// items {"score": score}, best first; null when the player has none
		public static void getPlayerScores(string username, string difficulty, string start_date, string end_date, Action<ArrayList> callback){
			var list = new ArrayList();
			foreach (var s in Scores(difficulty, start_date, end_date).Where(s => s["player"] == username))
				list.Add(new Hashtable { { "score", Copy(s, "player") } });
			if (callback != null) callback(list.Count > 0 ? list : null);
		}
	}
}
