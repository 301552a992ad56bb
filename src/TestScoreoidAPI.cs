/*
 * Fills a leaderboard backend with generated test data. Start logs the device's identity and
 * creates one random player with 100 scores. CreatePlayers names each player TestUser plus a
 * random number, and only after creation succeeds does it post scores to randomly chosen
 * leaderboard indexes. CreateScores instead authenticates, reports 1000 scores spread over boards
 * 1 to 3, and loads scores back.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using PriveLio;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms.Scoreoid;

public class TestScoreoidAPI : MonoBehaviour {

	private void CreatePlayers(int userCount, int scoresPerUser){
		for( int i = 0; i < userCount; ++i){
			string name = "TestUser" + UnityEngine.Random.Range(0, 1000000).ToString();
			API.createPlayer( name, SystemInfo.operatingSystem, string.Empty, success => {
				if( success ){
					for( int j = 0; j < scoresPerUser; ++j){
						// The board id is a random index below Platform.leaderboards.Count; with 3
						// boards, 47 % 3 gives "2". The score value ranges from 100 to 99999.
						API.createScore( name, (UnityEngine.Random.Range(0, 100) % Platform.leaderboards.Count).ToString(), UnityEngine.Random.Range(100, 100000), SystemInfo.operatingSystem, null );
					}
				}
			});
		}
	}

	private void CreateScores(string user, int count){
		Platform.InitSocialPlatform( false, auth => {
			if( auth ){
				Debug.Log("Authenticate success");

				for( int i = 0; i < 1000; ++i){
					// i % 3 + 1 cycles the board ids 1, 2, 3, 1, and so on over the 1000 reports.
					Social.ReportScore( UnityEngine.Random.Range(10, 100000), (i % 3 + 1).ToString(), success => { Debug.Log("ReportScore : " + success); });
				}

				Social.LoadScores("1", null);

				var board = Social.CreateLeaderboard();
				board.id = "3";
				board.userScope = UserScope.Global;
				// Requests ranks 1 through 1000 of board 3 across all players and all time, then
				// logs how many scores came back.
				board.range = new Range(1, 1000);
				board.timeScope = TimeScope.AllTime;
				board.LoadScores(success => { if( success ) { Debug.Log(board.scores.Length); }} );
			}
			else{
				Debug.Log("Authenticate fail");
			}
		});
	}


	// Use this for initialization
	void Start () {
		Debug.Log(SystemInfo.deviceUniqueIdentifier);
		Debug.Log(SystemInfo.deviceName);
		CreatePlayers( 1, 100 );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
