/*
 * Keeps a UI frame time that ignores Time.timeScale; Init seeds it, and Update refreshes it from
 * the time of the last call.
 */
using UnityEngine;

public static class tk2dUITime
{
		private static double lastRealTime = 0.0;
	
		public static float deltaTime
		{
			get
			{
				return _deltaTime;
			}
		}
		
		#region internal members
		private static float _deltaTime = 0.016666668f;	
		#endregion

		/// <summary>
		/// Initializes the timer.
		/// </summary>
		public static void Init()
		{
			lastRealTime = Time.realtimeSinceStartup;
			_deltaTime = Time.maximumDeltaTime;
		}
		
	public static void Update()
		{
				float realTime = Time.realtimeSinceStartup;
				// Near a zero scale, real time elapsed since the last call is used instead, capped
				// at 0.0667 s. Otherwise, dividing by timeScale undoes the scaling.
				if (Time.timeScale < 0.001f) {
						_deltaTime = Mathf.Min(0.06666667f, (float)(realTime - lastRealTime));
				} else {
						_deltaTime = Time.deltaTime / Time.timeScale;
				}
				lastRealTime = realTime;
		}
}
