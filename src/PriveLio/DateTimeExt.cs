using System;

namespace PriveLio {
	public static class DateTimeExt {
		/// <summary>
		/// How long ago d was, in words: "just now", "1 minute ago", "3 days ago".
		/// </summary>
		public static string GetFriendlyRelativeTime(this DateTime d){
			TimeSpan s = DateTime.Now - d;
			if (s.TotalMinutes < 1) return "just now";
			if (s.TotalHours < 1) return Ago((int)s.TotalMinutes, "minute");
			if (s.TotalDays < 1) return Ago((int)s.TotalHours, "hour");
			if (s.TotalDays < 30) return Ago((int)s.TotalDays, "day");
			if (s.TotalDays < 365) return Ago((int)(s.TotalDays / 30), "month");
			return Ago((int)(s.TotalDays / 365), "year");
		}

		static string Ago(int n, string unit){
			return n + " " + unit + (n == 1 ? "" : "s") + " ago";
		}
	}
}
