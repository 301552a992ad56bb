// Stand-in for eDriven.Networking.Rpc (HttpConnector and its request/response types), doing real HTTP with HttpClient.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;

namespace eDriven.Networking.Rpc {
	public delegate void ResultHandler(object data);
	public delegate void FaultHandler(object data);

	public enum ResponseMode { Raw }

	public class Responder {
		public ResultHandler ResultHandler;
		public FaultHandler FaultHandler;
		public Responder(ResultHandler resultHandler, FaultHandler faultHandler){ ResultHandler = resultHandler; FaultHandler = faultHandler; }
	}

	public class WebRequest {
		public string Url;
		public byte[] Data;
		public Hashtable Headers;
		public string Method;
		public WebRequest(string url, Hashtable headers) : this(url, null, headers) {}
		public WebRequest(string url, byte[] data, Hashtable headers){ Url = url; Data = data; Headers = headers; Method = data == null ? "GET" : "POST"; }
	}

	// the answer as the engine's WWW would hold it
	public class WWWResponse {
		public string text, error;
		public byte[] bytes;
	}

	public class WWWDecorator {
		public WWWResponse www;
		public WWWDecorator(WWWResponse www){ this.www = www; }
	}

	// The call completes before Send returns, so results and faults reach the responder on the caller's thread.
	public class HttpConnector {
		// "~/" urls are resolved against this (setting PRIVELIO_REST_BASE)
		public static string BaseUrl = Environment.GetEnvironmentVariable("PRIVELIO_REST_BASE") ?? "http://127.0.0.1:8080/";

		public FaultHandler FaultHandler;
		public ResponseMode ResponseMode = ResponseMode.Raw;
		public float Timeout = 30f;
		public bool LogCalls;
		public int MaxConcurrentRequests = 1;

		public void Send(WebRequest request, Responder responder){
			string url = request.Url.StartsWith("~/") ? BaseUrl.TrimEnd('/') + "/" + request.Url.Substring(2) : request.Url;
			if (LogCalls) UnityEngine.Debug.Log("[HttpConnector] " + request.Method + " " + url);
			var msg = new HttpRequestMessage(new HttpMethod(request.Method), url);
			if (request.Data != null) msg.Content = new ByteArrayContent(request.Data);
			string type = "application/x-www-form-urlencoded";
			if (request.Headers != null)
				foreach (DictionaryEntry h in request.Headers) {
					if (string.Equals((string)h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) type = (string)h.Value;
					else msg.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
				}
			if (msg.Content != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);

			var www = new WWWResponse();
			try {
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(Timeout) })
				using (var res = client.SendAsync(msg).GetAwaiter().GetResult()) {
					www.bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					www.text = Encoding.UTF8.GetString(www.bytes);
					if (!res.IsSuccessStatusCode) www.error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				www.error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}

			if (www.error != null) {
				if (LogCalls) UnityEngine.Debug.Log("[HttpConnector] fault " + www.error);
				var fault = responder != null && responder.FaultHandler != null ? responder.FaultHandler : FaultHandler;
				if (fault != null) fault(www.error);
			} else if (responder != null && responder.ResultHandler != null)
				responder.ResultHandler(new WWWDecorator(www));
		}
	}
}
