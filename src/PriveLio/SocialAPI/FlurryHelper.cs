/*
 * Passes an analytics event with its parameters and timed flag straight to FlurryAgent.
 */
using System.Collections.Generic;

namespace PriveLio.SocialAPI
{
	/// Flurry 통계 이벤트
	public static class FlurryHelper
	{
		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			FlurryAgent.logEvent(eventName, parameters, isTimed);
		}
	}
}
