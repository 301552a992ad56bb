/*
 * Fills a grid with one leaderboard's scores a page at a time. SetBoard and SetTimeScope clear the
 * grid and load from rank 1, while LoadNextPage drops the message rows and continues after the
 * ranks already loaded. Each load that succeeds adds the scores, then the optional total and
 * next-page rows. Whether it succeeds or fails, the grid is then repositioned and the done
 * callback runs. LayoutScore draws each row and queues the ids of unknown players in the static
 * _reqUsers. LoadUsers then fetches those profiles into the static userDic and rewrites the uname
 * labels of rows already shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using PriveLio;

/// <summary>
/// Score rows of one leaderboard, loaded a page at a time. Rows whose leaderboardID is
/// "__stringEntry__" carry a message in userID and, in formattedValue, the PlatformUI method a tap
/// calls (the total count row and the next page row).
/// </summary>
public class ScoreList : GridContainer<IScore> {
	const string stringEntry = "__stringEntry__";

	/// Profiles already loaded, and the ids the layouts still wait for.
	public static Dictionary<string, IUserProfile> userDic = new Dictionary<string, IUserProfile>();
	public static List<string> _reqUsers = new List<string>();

	public bool showTotalCount = true;
	public string nextPageMethod = "OnLoadNextPage";

	ILeaderboard _board;
	Action _loadingDone;
	/// <summary>
	/// Count of score rows loaded so far, not counting message rows; the next page starts at rank
	/// _loaded + 1.
	/// </summary>
	int _loaded;

	public ScoreList(GameObject parent, float cellWidth, float cellHeight, string prefabName) : base(parent, cellWidth, cellHeight, prefabName)
	{
		SetLayoutFunc(LayoutScore);
	}

	public ILeaderboard board { get { return _board; } }

	public void SetLoadingDoneCallback(Action callback) {
		_loadingDone = callback;
	}

	public void SetBoard(ILeaderboard board, int count) {
		_board = board;
		Clear();
		_loaded = 0;
		Load(count);
	}

	public void SetTimeScope(TimeScope scope, int count) {
		_board.timeScope = scope;
		SetBoard(_board, count);
	}

	public void LoadNextPage(int count) {
		// Removes the old total and next-page rows; Load adds fresh ones after the new scores.
		_itemList.FindAll(entry => entry.model.leaderboardID == stringEntry).ForEach(entry => RemoveByView(entry.view));
		Load(count);
	}

	void Load(int count) {
		// Range is (first rank, count): with 20 rows already loaded and count 20, ranks 21 to 40
		// are requested.
		_board.range = new Range(_loaded + 1, count);
		TaskManager.SerialLoadScore(_board, success => {
			if (success) {
				foreach (IScore score in _board.scores)
					Add(score);
				_loaded += _board.scores.Length;
				if (showTotalCount)
					Add(new Score(stringEntry, 0, string.Format(Locale.GetString("totalNplayers"), _board.maxRange), DateTime.Now, null, 0));
				// Added only while fewer rows are loaded than the board's maxRange; a null
				// nextPageMethod leaves it out.
				if (_loaded < _board.maxRange && nextPageMethod != null)
					Add(new Score(stringEntry, 0, Locale.GetString("more"), DateTime.Now, nextPageMethod, int.MaxValue));
				LoadUsers();
			}
			UpdateGrid();
			Platform.SafeCallback(_loadingDone);
		});
	}

	/// Asks the platform for the profiles in _reqUsers and puts their names on the waiting rows.
	void LoadUsers() {
		if (_reqUsers.Count == 0)
			return;
		// The queue is copied and cleared before the asynchronous request, so ids queued
		// afterwards wait for the next call.
		string[] ids = _reqUsers.ToArray();
		_reqUsers.Clear();
		Social.LoadUsers(ids, users => {
			foreach (IUserProfile user in users)
				userDic[user.id] = user;
			foreach (Entry entry in _itemList) {
				Transform uname = entry.view.transform.Find("uname");
				if (uname != null && userDic.ContainsKey(entry.model.userID))
					uname.GetComponent<UISysFontLabel>().text = userDic[entry.model.userID].userName;
			}
		});
	}

	void LayoutScore(IScore score, GameObject item, out bool clickable) {
		// Rank zero-padded to five digits, e.g. rank 7 gives "00007".
		item.name = string.Format("{0:00000}", score.rank);
		clickable = false;
		if (score.leaderboardID == stringEntry) {
			PlatformUI.AddSysLabel(item, score.userID, 25, UIWidget.Pivot.Center).color = Color.black;
			if (score.formattedValue != null) {
				UIButtonMessage btn = item.AddComponent<UIButtonMessage>();
				btn.target = PlatformUI.Instance.gameObject;
				btn.functionName = score.formattedValue;
				clickable = true;
			}
			return;
		}

		PlatformUI.AddLabel(item, score.rank > 0 ? score.rank.ToString() : "-", 0.7f, UIWidget.Pivot.Center).transform.SetLocalPositionXY(-200, 0);

		// A placeholder until LoadUsers fills the name in; the local user's name is known without
		// a request.
		string name = "...";
		if (userDic.ContainsKey(score.userID))
			name = userDic[score.userID].userName;
		else if (score.userID == Social.localUser.id)
			name = Social.localUser.userName;
		else
			_reqUsers.Add(score.userID);
		UISysFontLabel uname = PlatformUI.AddSysLabel(item, name, 25, UIWidget.Pivot.Left);
		uname.gameObject.name = "uname";
		uname.transform.SetLocalPositionXY(-150, 0);

		PlatformUI.AddSysLabel(item, score.formattedValue, 25, UIWidget.Pivot.Right).transform.SetLocalPositionXY(220, 0);
		AddHorizontalSeparator(item);
	}
}
