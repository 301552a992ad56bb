/*
 * Implements Unity's social-platform interface on top of a remote player and score API, with the
 * local PlayerPrefs-based platform kept in step as an offline store. Authenticate resolves the
 * player by saved name, by device identifier, or by creating a generated name. It then loads the
 * player's achievement JSON into the list built from Platform.achievements, calls back, uploads
 * offline progress through SyncLocalData, and updates install-referral records. Achievements live
 * on the server as one JSON object of id to percent, and each accepted progress report rewrites
 * the whole field. Leaderboards are addressed by their position in Platform.leaderboards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using PriveLio;

namespace UnityEngine.SocialPlatforms.Scoreoid
{	
	public class ScoreoidSocialPlatform : Singleton<ScoreoidSocialPlatform>, ISocialPlatform 
	{
		/// <summary>
		/// Shared by every instance and created lazily by the localUser property; methods that
		/// touch this field directly expect that property to have been read first.
		/// </summary>
		private static ScoreoidLocalUser _localUser;
		public Texture2D _defaultTexture;
		private List<UserProfile>	_users			= new List<UserProfile>(); //극히 일부유저만 포함되어 있을수있음
		/// <summary>
		/// Holds one entry per achievement description; it is rebuilt on each Authenticate and is
		/// the source of both the progress reported back and the JSON uploaded.
		/// </summary>
		public List<Achievement>	_achievements	= new List<Achievement>();

		#region ISocialPlatform implementation
		/// <summary>
		/// The local platform is authenticated first, with no callback. Each successful path calls
		/// back with true before SyncLocalData, so the caller sees success before queued offline
		/// data is uploaded. Generated names are "ID" plus an int from Random.Range(100, 9999999),
		/// so the upper bound itself is never drawn.
		/// </summary>
		void ISocialPlatform.Authenticate (ILocalUser user, Action<bool> callback)
		{
			((ISocialPlatform)Singleton<PPrefs.PPrefsSocialPlatform>.Instance).Authenticate (user, null);
			// Must run before any applyFromHashtable call, because it resets every achievement to
			// 0 and server progress is applied onto this fresh list.
			buildAchievementFromDescription ();

			if (PlayerPrefs.HasKey ("ScoreoidAuthentication"))	{
				String getQueryName = PlayerPrefs.GetString("ScoreoidAuthentication");
				API.getPlayer(getQueryName, delegate(Hashtable userData) {
					if(userData == null)	{
						DecideUserName("ID" + UnityEngine.Random.Range(100, 9999999), callback);
					}else{
						_localUser.setData(userData);
						
						applyFromHashtable(_localUser["achievements"] as string);
						Platform.SafeCallback<bool>(callback, true);
						SyncLocalData();
						
						CheckCPIRequest ();
					}
				});
			} else {
				API.getPlayerByUID (NativeInterface.DeviceUniqueIdentifier(), delegate(Hashtable userData) {
					if (userData != null) 
					{
						_localUser.setData (userData);
						applyFromHashtable (_localUser ["achievements"] as string);
						Platform.SafeCallback<bool> (callback, true);

						// Saving the id routes the next launch through the saved-name lookup
						// instead of the device lookup.
						PlayerPrefs.SetString ("ScoreoidAuthentication", _localUser.id);
						SyncLocalData ();
						CheckCPIRequest ();
					} else {
						String queryName = "ID" + UnityEngine.Random.Range (100, 9999999);
						// The new player is seeded with achievementToJson, which at this point
						// normally maps every known id to 0 from the freshly rebuilt list.
						API.createPlayer (queryName, SystemInfo.operatingSystem, achievementToJson (), delegate(bool success) {
							if (success) {
								API.getPlayer (queryName, delegate(Hashtable userData2) {
									_localUser.setData (userData2);
									applyFromHashtable (_localUser ["achievements"] as string);
									Platform.SafeCallback<bool> (callback, true);
									SyncLocalData ();

									PlayerPrefs.SetString ("ScoreoidAuthentication", _localUser.id);
									CheckCPIRequest ();
								});
							} else {
								Platform.SafeCallback<bool> (callback, false);
							}
						});
					}
				});
			}
		}

		bool ISocialPlatform.GetLoading (ILeaderboard board) 
		{
			// Reports false whenever the user is not authenticated, whatever the board's state;
			// the cast requires the board to be a Leaderboard.
			return VerifyUser() && ((Leaderboard)board).loading;
		}

		void ISocialPlatform.LoadFriends (ILocalUser user, Action<bool> callback)
		{
			// The callback is never invoked.
			Debug.LogWarning("Friends is not implemented");
		}

		void ISocialPlatform.LoadScores (ILeaderboard board, Action<bool> callback)
		{
			if(!VerifyUser())	{
				return;
			}
			
			InternalLoadScores (board, callback);
		}
		#endregion

		#region IPlatformAdvance implementation

		public ILocalUser localUser {
			get {
				if(_localUser == null)
					_localUser = new ScoreoidLocalUser();
				return _localUser;
			}
		}

		public IAchievement CreateAchievement ()
		{
			return new Achievement ();
		}

		public ILeaderboard CreateLeaderboard ()
		{
			return new Leaderboard ();
		}

		public void LoadAchievementDescriptions (Action<IAchievementDescription[]> callback)
		{
			if(!VerifyUser())	{
				return;
			}
			
			// Returns the shared descriptions from Platform, not the per-player progress in
			// _achievements.
			Platform.SafeCallback (callback, (IAchievementDescription[])Platform.achievements.ToArray ());
		}
		/// <summary>
		/// Starts from the player's stored JSON so ids the list does not know are kept, then
		/// overwrites each known id with local progress. Example: stored {"a":50,"x":10} with local
		/// a=80 and b=0 gives {"a":80,"x":10,"b":0}.
		/// </summary>
		private String achievementToJson()	{
			
			Hashtable json = null;
			
			if (_localUser.HasData ("achievements")) {
				json = MiniJSON.jsonDecode(_localUser["achievements"] as string) as Hashtable;
			}

			if (json == null) {
				json = new Hashtable();
			}

			foreach(Achievement achieve in _achievements)
			{
				json[achieve.id] = achieve.percentCompleted;
			}
			return MiniJsonExtensions.toJson(json);
		}

		void buildAchievementFromDescription()	{
			_achievements.Clear();
			foreach(AchievementDescription achieveInfo in Platform.achievements)	{
				Achievement achieve = new Achievement();
				achieve.id = achieveInfo.id;
				achieve.percentCompleted = 0.0;
				achieve.SetHidden(achieveInfo.hidden);
				_achievements.Add(achieve);
			}
		}

		/// <summary>
		/// Ids missing from the JSON keep their current value. The direct cast to double expects
		/// the decoder to yield numbers as double. Completion is only ever set here, never cleared.
		/// </summary>
		void applyFromHashtable(String jsonStr)	{
			Hashtable dataTable = MiniJSON.jsonDecode(jsonStr) as Hashtable;
			if(dataTable == null)	{
				return;
			}
			foreach(Achievement achieve in _achievements)	{
				if(dataTable.ContainsKey(achieve.id))	{
					achieve.percentCompleted = (double)dataTable[achieve.id];
					if(achieve.percentCompleted >= 100.0)	{
						achieve.SetCompleted(true);
					}
				}
			}
		}

		/// <summary>
		/// The local platform receives the report only while it has no offline data waiting to
		/// sync. A lower value is acknowledged without change, and an equal or higher one is
		/// uploaded. Example: with 60 stored, reporting 40 calls back true and sends nothing, while
		/// reporting 60 resends. An unknown id calls back false.
		/// </summary>
		public void ReportProgress (string id, double progress, Action<bool> callback)
		{
			if(!Singleton<PPrefs.PPrefsSocialPlatform>.Instance.NeedsOnlineSync)	{
				Singleton<PPrefs.PPrefsSocialPlatform>.Instance.ReportProgress(id, progress, null);
			}

			if (!VerifyUser()) {
				return;
			}

			foreach(Achievement achieve in _achievements)	{
				// Less than the progress already made changes nothing.
				if(achieve.id == id && achieve.percentCompleted > progress)	{
					Platform.SafeCallback(callback, true);
					return;
				}
				if(achieve.id == id)	{
					if(progress >= 100.0)	{
						achieve.SetCompleted(true);
					}
					// The report date uses local time, unlike the UTC dates used for score
					// queries.
					achieve.SetLastReportedDate(System.DateTime.Now);
					achieve.percentCompleted = progress;

					//update
					API.updatePlayerField(_localUser.id, "achievements", achievementToJson(), callback);
					return;
				}
			}
			Debug.LogError("Achievement ID not found :" + id);
			Platform.SafeCallback(callback, false);
		}

		public void ReportScore (long score, string board, Action<bool> callback)
		{		
			if(!Singleton<PPrefs.PPrefsSocialPlatform>.Instance.NeedsOnlineSync)	{
				Singleton<PPrefs.PPrefsSocialPlatform>.Instance.ReportScore(score, board, null);
			}

			if (!VerifyUser ()) {
				return;
			}
			// The board is sent as its index; an id not found in Platform.leaderboards resolves to
			// index 0, the first board.
			API.createScore (_localUser.id, GetBoardIndexByID (board).ToString (), score, SystemInfo.operatingSystem, callback);
		}

		public void LoadAchievements (Action<IAchievement[]> callback)
		{
			if (!VerifyUser ()) {
				return;
			}

			Platform.SafeCallback (callback, (IAchievement[])_achievements.ToArray ());

		}

		/// <summary>
		/// Loads the top 25 global all-time scores; Range(1, 25) means starting at rank 1 with a
		/// count of 25. The callback receives null on failure.
		/// </summary>
		public void LoadScores (string leaderboardID, Action<IScore[]> callback)
		{
			if(!VerifyUser())	{
				return;
			}
			
			Leaderboard lb = new Leaderboard();
			lb.id = leaderboardID;
			lb.userScope = UserScope.Global;
			lb.range = new Range(1, 25);
			lb.timeScope = TimeScope.AllTime;
			
			InternalLoadScores(lb, delegate(bool success) {
				if(success)	{
					Platform.SafeCallback(callback, lb.scores);
				}else	{
					Platform.SafeCallback(callback, null);
				}
			});
		}

		/// <summary>
		/// Only profiles cached from earlier score loads and the local user can be returned, in the
		/// order of userIDs. Unknown ids are dropped and repeated ids are returned repeatedly.
		/// </summary>
		public void LoadUsers (string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<UserProfile> users = new List<UserProfile>();
			if(!VerifyUser())	{
				return;
			}

			for(int i=0; i<userIDs.Length; i++)	{
				string userID = userIDs[i];
				foreach(UserProfile user in _users)	{
					if(user.id == userID)	{
						users.Add(user);
					}
				}
				if(_localUser.id == userID)	{
					users.Add(_localUser);
				}
			}
			
			Platform.SafeCallback(callback, (IUserProfile[])users.ToArray());
		}

		public void ShowAchievementsUI ()
		{
			PlatformUI.Instance.ShowAchievementUI(null);
		}

		public void ShowLeaderboardUI ()
		{
			PlatformUI.Instance.ShowLeaderboardUI(null);
		}
		#endregion
		
		/// <summary>
		/// Resolves a name recursively. A free name is created, and a name owned by this device
		/// (matching unique_id) is adopted. A name owned by another device gets one random digit
		/// 0–8 appended and is retried, e.g. "ID1234" becomes "ID12347".
		/// </summary>
		void DecideUserName(String queryName, Action<bool> callback, bool checkUDID = false)	{
			API.getPlayer(queryName, delegate(Hashtable userData) {
				if(userData == null)	{
					API.createPlayer(queryName, SystemInfo.operatingSystem, achievementToJson(), delegate(bool success) {
						if(success)	{
							API.getPlayer(queryName, delegate(Hashtable userData2) {
								_localUser.setData(userData2);
								applyFromHashtable(_localUser["achievements"] as string);
								Platform.SafeCallback<bool>(callback, true);
								SyncLocalData();

								PlayerPrefs.SetString("ScoreoidAuthentication", _localUser.id);
								CheckCPIRequest ();
							});
						}else{
							Platform.SafeCallback<bool>(callback, false);
						}
					});
				}else if(NativeInterface.DeviceUniqueIdentifier().Equals(userData["unique_id"]))	{
					_localUser.setData(userData);
					applyFromHashtable(_localUser["achievements"] as string);
					Platform.SafeCallback<bool>(callback, true);
					
					PlayerPrefs.SetString("ScoreoidAuthentication", _localUser.id);
					SyncLocalData();
					CheckCPIRequest ();
				}else{
					System.Random random = new System.Random();
					DecideUserName(queryName + random.Next(0, 9), callback);
				}
			});
		}

		/// <summary>
		/// The display name arrives as Base64 of text decoded with Encoding.Unicode (UTF-16), while
		/// the server username becomes the profile id.
		/// </summary>
		UserProfile ParseUser(Hashtable userHash)	{
			UserProfile profile = new UserProfile();
			string userName = ((String)userHash["first_name"]);

			userName = userName.Base64Decode(System.Text.Encoding.Unicode) ;

			profile.SetUserName(userName);
			profile.SetUserID((String)userHash["username"]);
			profile.SetImage(null);
			
			return profile;
		}

		/// <summary>
		/// The difficulty field is the board index, and an unparsable value falls back to board 0.
		/// An unparsable created date makes DateTime.Parse throw. Rank 1 is a placeholder that
		/// callers overwrite.
		/// </summary>
		Score ParseScore(Hashtable scoreHash, string userID)	{
			long score = 0;
			int difficulty = 0;
			long.TryParse((String)scoreHash["score"], out score);
			
			DateTime date = DateTime.Parse((String)scoreHash["created"]);
			
			int.TryParse((String)scoreHash["difficulty"], out difficulty);

			if(Platform.Info.leaderboards.Length > difficulty)	{
				// N0 adds group separators and no decimals, then a space and the suffix: 1234
				// becomes "1,234 " plus the plural suffix in an en-US culture. Scores of 0 or 1
				// take the singular suffix.
				string formattedValue = string.Format("{0:N0} ", score);
				if(score > 1)	{
					formattedValue += Platform.Info.leaderboards[difficulty].scoreSuffix_plural;
				}else{
					formattedValue += Platform.Info.leaderboards[difficulty].scoreSuffix_single;
				}

				return new Score(GetBoardByIndex(difficulty).id, score, userID, date, formattedValue, 1);
			}else{
				string formattedValue = string.Format("{0:N0} ", score);
				return new Score("undefined", score, userID, date, formattedValue, 1);
			}

		}

		/// <summary>
		/// The board must exist in Platform.leaderboards, which also supplies its title. Otherwise
		/// the method calls back false without starting the coroutine.
		/// </summary>
		private void InternalLoadScores(ILeaderboard board, Action<bool> callback)	{
			Leaderboard current = (Leaderboard)board;
			Leaderboard template = GetBoardByID(current.id);
			if(template == null)	{
				Debug.LogWarning("Leaderboard(" + board.id + ") Not Found In PlatformInfo");
				Platform.SafeCallback<bool>(callback, false);
				return;
			}

			TaskManager.StartCoroutine(coInternalLoadScores(current, template, callback));
		}

		/// <summary>
		/// Runs up to three requests in sequence, polling each done flag once per frame. Dates are
		/// UTC yyyy-MM-dd strings: Today sends the same day twice, Week covers the seven days back
		/// to today, and AllTime sends nulls. Only a failed score page makes the result false.
		/// </summary>
		IEnumerator coInternalLoadScores(Leaderboard current, Leaderboard template, Action<bool> callback)	{
			String start_date = null;
			String end_date = null;
			DateTime time = DateTime.UtcNow;
			switch(current.timeScope)	{
			case TimeScope.Today:
				start_date = time.ToString("yyyy-MM-dd");
				end_date = time.ToString("yyyy-MM-dd");
				break;
			case TimeScope.Week:
				end_date = time.ToString("yyyy-MM-dd");
				TimeSpan timespan = new TimeSpan(7, 0, 0, 0);
				time = time.Subtract(timespan);
				start_date = time.ToString("yyyy-MM-dd");				
				break;
			case TimeScope.AllTime:
				break;
			}

			bool result = true;
			bool done = false;
			
			// A maxRange of 0 means the total is unknown, so it is counted once before paging.
			if(current.maxRange == 0)	{
				API.countBestScores(GetBoardIndexByID(current.id).ToString(),
				                    start_date, end_date, delegate(uint count) {
					current.SetMaxRange(count);
					done = true;
				});
				
				while(!done)	{
					yield return true;
				}
			}

			// A range count of 0 skips the page fetch and leaves scores unchanged.
			if(current.range.count != 0)	{
				done = false;
				API.getBestScores(GetBoardIndexByID(current.id).ToString(), current.range.from, current.range.count,
				                  start_date, end_date, delegate(ArrayList obj) {
					done = true;
					if(obj == null)	{
						result = false;
					}else{
						List<Score> scores = new List<Score>();

						foreach(Hashtable root in obj) {
							Hashtable userHash = root["Player"] as Hashtable;
							UserProfile profile = ParseUser(userHash);
							// Replacing by id keeps one profile per player, the latest one seen,
							// in the cache used by LoadUsers.
							_users.RemoveAll(user => user.id == profile.id);
							_users.Add(profile);

							Hashtable scoreHash = root["Score"] as Hashtable;
							Score score = ParseScore(scoreHash, profile.id);
							scores.Add(score);
						}
						
						//compute rank
						for(int i=0; i<scores.Count; i++)	{
							scores[i].SetRank(i + current.range.from);
						}
						current.SetScores(scores.ToArray());
					}
				});
				
				while(!done)	{
					yield return true;
				}
			}
			
			// When the local player is absent from the page, their score is fetched separately.
			// That score has rank -1 because its position is unknown. If no score exists, a
			// placeholder is stored with value 0 and text "-".
			if(!SetLocalPlayerScore(current))	{
				done = false;
				API.getPlayerScores(localUser.id, GetBoardIndexByID(current.id).ToString(), start_date, end_date, delegate(ArrayList obj) {
					if(obj != null)	{
						Hashtable scoreRoot = obj[0] as Hashtable;
					    Hashtable scoreHash = scoreRoot["score"] as Hashtable;
						Score score = ParseScore(scoreHash, localUser.id);
						score.SetRank(-1);
						current.SetLocalUserScore(score);
					}else{
						current.SetLocalUserScore(new Score(current.id, 0, _localUser.id, System.DateTime.Now, "-", -1));
					}
					done = true;
				});
				
				while(!done)	{
					yield return true;
				}
			}

			current.SetTitle(template.title);
			
			Platform.SafeCallback(callback, result);
		}

		bool VerifyUser ()
		{
			if(!localUser.authenticated)	{
				Debug.LogError("Must authenticated First");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Replays every stored achievement and score through ReportProgress and ReportScore while
		/// the flag is still set, so those calls do not write back into the local store. The flag
		/// is cleared only after the replay. Replayed progress below the server's value is ignored
		/// by ReportProgress.
		/// </summary>
		public void SyncLocalData()	{
			if(Singleton<PPrefs.PPrefsSocialPlatform>.Instance.NeedsOnlineSync)	{
				PlayerPrefsSerializer.handleNonSerializable = true;
				foreach (AchievementDescription desc in Platform.achievements) {
					if(PlayerPrefs.HasKey("achieve_" + desc.id))	{
						Achievement achieve = PlayerPrefsSerializer.Load<Achievement>("achieve_" + desc.id);
						ReportProgress(achieve.id, achieve.percentCompleted, null);
					}
				}
				
				foreach (Leaderboard lb in Platform.leaderboards) {
					if(PlayerPrefs.HasKey("scores_" + lb.id))	{
						Score[] scores = PlayerPrefsSerializer.Load<Score[]>("scores_" + lb.id);
						foreach(Score _score in scores)	{
							ReportScore(_score.value, _score.leaderboardID, null);
						}
					}
				}

				Singleton<PPrefs.PPrefsSocialPlatform>.Instance.NeedsOnlineSync = false;
			}
		}

		/// <summary>
		/// A pixel is white when its row and column share a set bit and gray otherwise: (3,5) gives
		/// 3&amp;5=1, so white, and (2,4) gives 0, so gray. Row 0 and column 0 are therefore all
		/// gray.
		/// </summary>
		Texture2D CreateDummyTexture(int width, int height)	{
			Texture2D texture = new Texture2D(width, height);
			
			for(int i=0; i<height; i++)	{
				for(int j=0; j<width; j++)	{
					Color transitionColor = ((i & j) > 0) ? Color.white : Color.gray;
					texture.SetPixel(j, i, transitionColor);
				}
			}
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// Orders by value, highest first, with the highest taking rank 1; List.Sort gives no fixed
		/// order among equal values.
		/// </summary>
		void SortScores(Leaderboard board)	{			
			List<Score> copiedList = new List<Score>((Score[])board.scores);
			
			//use manually sorting because some versions of unity have a broken sort function
			copiedList.Sort(
				(delegate(Score s1, Score s2)
				{
 					return s2.value.CompareTo(s1.value);
 				})
			);

			for(int i=0; i<copiedList.Count; i++)	{
				copiedList[i].SetRank(i + 1);
			}

			board.SetScores(copiedList.ToArray());
		}

		/// <summary>
		/// Uses the first entry with the local user's id and returns false for an empty board.
		/// </summary>
		bool SetLocalPlayerScore(Leaderboard board)	{
			IScore[] scores = board.scores;
			
			for(int i=0; i<scores.Length; i++)	{
				Score score = (Score)scores[i];
				if(score.userID == _localUser.id)	{
					board.SetLocalUserScore(score);
					return true;
				}
			}
			return false;
		}

		Leaderboard GetBoardByID(string lbid)	{
			for (int i=0; i<Platform.leaderboards.Count; i++) {
				if(Platform.leaderboards[i].id == lbid)	{
					return Platform.leaderboards[i];
				}
			}
			
			return null;
		}
		/// <summary>
		/// An unknown id returns 0, which cannot be told apart from the first board.
		/// </summary>
		int GetBoardIndexByID(string lbid)	{
			for (int i=0; i<Platform.leaderboards.Count; i++) {
				if(Platform.leaderboards[i].id == lbid)	{
					return i;
				}
			}			
			return 0;
		}
		Leaderboard GetBoardByIndex(int index)	{
			if(index < 0 || index >= Platform.leaderboards.Count)	{
				return null;
			}
			return Platform.leaderboards[index];
		}


		/// <summary>
		/// Marks the target game "requested" in the player's server-side cpi_info map, creating the
		/// map if it is absent or unparsable. The game and reward are also stored locally so
		/// CheckPendingInstall can finish the exchange later.
		/// </summary>
		public void RequestCPI(string gameID, string rewardID)	{			
			Hashtable dataHash = MiniJSON.jsonDecode(_localUser["cpi_info"] as string) as Hashtable;
			if(dataHash == null)	{
				dataHash = new Hashtable();
			}

			dataHash[gameID] = "requested";
			Debug.Log(dataHash.toJson());

			API.updatePlayerField(_localUser.id, "cpi_info", dataHash.toJson(), null);

			PlayerPrefs.SetString("pending_install", gameID);
			PlayerPrefs.SetString("pending_install_reward", rewardID);
		}

		/// <summary>
		/// Re-reads the player by device identifier. Only once the target game has changed its
		/// entry to "installed" does it remove the entry, grant the reward if the item exists, and
		/// clear the pending key. An entry still marked "requested" is left for a later call.
		/// </summary>
		public void CheckPendingInstall()	{
			if(PlayerPrefs.HasKey("pending_install"))	{
				Debug.Log ("CheckPendingInstall");

				String installKey = PlayerPrefs.GetString("pending_install");
								
				API.getPlayerByUID(NativeInterface.DeviceUniqueIdentifier(), delegate(Hashtable userData) {
					Hashtable dataHash = userData == null ? null : MiniJSON.jsonDecode(userData["cpi_info"] as string) as Hashtable;

					if(dataHash != null && dataHash.ContainsKey(installKey))	{
						String val = (string)dataHash[installKey];
						if(val == "installed")	{
							dataHash.Remove(installKey);
							API.updatePlayerField(_localUser.id, "cpi_info", dataHash.toJson(), null);

							ShopItem giveaway = Platform.Info.GetShopItemByID(PlayerPrefs.GetString("pending_install_reward"));
							if(giveaway != null)	{
								Wallet.Gain(giveaway);
							}
							PlayerPrefs.DeleteKey("pending_install");
						}
					}
				});
			}		
		}
		/// <summary>
		/// Runs in the installed game after authentication. If the player's map lists this game's
		/// bundle identifier as "requested", it changes the entry to "installed", which the
		/// requesting game's CheckPendingInstall then rewards.
		/// </summary>
		private void CheckCPIRequest()	{			
			Hashtable dataHash = MiniJSON.jsonDecode(_localUser["cpi_info"] as string) as Hashtable;
			string bundle = NativeInterface.GetBundleIdentifier();

			if(dataHash != null && dataHash.ContainsKey(bundle))	{
				String val = (string)dataHash[bundle];
				if(val == "requested")	{
					dataHash[bundle] = "installed";
					API.updatePlayerField(_localUser.id, "cpi_info", dataHash.toJson(), null);
				}
			}		
		}
	}
}
