// Stand-in for Unity's WWW: real HTTP through HttpClient (the engine is not available here).
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		volatile bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, null, null) { }

		// a request with data is a POST, as in Unity
		// setting PRIVELIO_WWW_BASE: when set, requests go there instead of the URL's own host (path and query kept)
		public static string BaseUrl = Environment.GetEnvironmentVariable("PRIVELIO_WWW_BASE");

		public WWW(string url, byte[] postData, Hashtable headers) {
			string to = string.IsNullOrEmpty(BaseUrl) ? url : BaseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, to);
			if (postData != null) {
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (DictionaryEntry h in headers) {
					string k = h.Key.ToString(), v = h.Value?.ToString();
					if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null) {
						req.Content.Headers.Remove(k);
						req.Content.Headers.TryAddWithoutValidation(k, v);
					}
				}
			task = Task.Run(async () => {
				try {
					using (var res = await client.SendAsync(req).ConfigureAwait(false)) {
						data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				} catch (Exception e) {
					while (e.InnerException != null) e = e.InnerException;
					err = e.Message;
				} finally { done = true; }
			});
		}

		public bool isDone => done;

		// reading before the request finished waits for it
		void Wait() { if (!done) task.Wait(); }
		public string error { get { Wait(); return err; } }
		public string text { get { Wait(); return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }

		public void Dispose() { }

		public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
