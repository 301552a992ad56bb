using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PriveLio {
	/// <summary>
	/// Coroutines and delayed calls for code that is not a MonoBehaviour, run on a helper object
	/// made on first use.
	/// </summary>
	public static class TaskManager {
		class Runner : MonoBehaviour {
		}

		static Runner _runner;
		static Queue<KeyValuePair<ILeaderboard, Action<bool>>> _scoreQueue = new Queue<KeyValuePair<ILeaderboard, Action<bool>>>();
		static bool _loadingScore;

		public static void StartCoroutine(IEnumerator routine){
			if (null == _runner)
				_runner = GameObjectExt.CreateTemporaryGameObjectWithComponent<Runner>();
			_runner.StartCoroutine(routine);
		}

		/// <summary>
		/// Calls action after the given number of frames (1 = next frame).
		/// </summary>
		public static void DoNextFrame(Action action, int frames){
			StartCoroutine(coDoNextFrame(action, frames));
		}

		public static void DoSecondsAfter(Action action, float seconds){
			StartCoroutine(coDoSecondsAfter(action, seconds));
		}

		/// <summary>
		/// Loads the scores of one board at a time, in the order asked; callback gets each result.
		/// The first load starts on the next frame, as a task, so the caller finishes first.
		/// </summary>
		public static void SerialLoadScore(ILeaderboard board, Action<bool> callback){
			_scoreQueue.Enqueue(new KeyValuePair<ILeaderboard, Action<bool>>(board, callback));
			if (!_loadingScore) {
				_loadingScore = true;
				DoNextFrame(LoadNextScore, 1);
			}
		}

		static void LoadNextScore(){
			_loadingScore = _scoreQueue.Count > 0;
			if (!_loadingScore) return;
			var next = _scoreQueue.Dequeue();
			next.Key.LoadScores(success => {
				if (null != next.Value)
					next.Value(success);
				LoadNextScore();
			});
		}

		static IEnumerator coDoNextFrame(Action action, int frames){
			for (int i = 0; i < frames; i++)
				yield return null;
			action();
		}

		static IEnumerator coDoSecondsAfter(Action action, float seconds){
			yield return new WaitForSeconds(seconds);
			action();
		}
	}
}
