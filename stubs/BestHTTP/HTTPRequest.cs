// Stand-in for BestHTTP: HTTPRequest/HTTPResponse over System.Net.Http, callbacks delivered on the main loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch, Merge, Options }

	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string Message { get; internal set; }
		public byte[] Data { get; internal set; }
		public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
		public string GetFirstHeaderValue(string name) { List<string> v; return Headers.TryGetValue(name, out v) && v.Count > 0 ? v[0] : null; }
	}

	public class HTTPRequest
	{
		static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		Task<HTTPResponse> task;
		CancellationTokenSource cts;
		bool aborted;

		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public bool IsKeepAlive { get; set; } = true;
		public bool DisableCache { get; set; }
		public HTTPRequestStates State { get; internal set; }
		public HTTPResponse Response { get; internal set; }
		public Exception Exception { get; internal set; }
		public object Tag { get; set; }

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
		public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) { Uri = uri; MethodType = methodType; Callback = callback; }
		public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback) : this(uri, methodType, callback) { IsKeepAlive = isKeepAlive; }

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }
		public void SetHeader(string name, string value) { headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)); AddHeader(name, value); }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Queued;
			var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			if (RawData != null) msg.Content = new ByteArrayContent(RawData);
			foreach (var h in headers)
				if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
					msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			if (!IsKeepAlive) msg.Headers.ConnectionClose = true;
			cts = new CancellationTokenSource(Timeout);
			var client = Client(ConnectTimeout);
			State = HTTPRequestStates.Processing;
			task = Run(client, msg, cts.Token);
			HTTPUpdateDelegator.Add(this);
			return this;
		}

		public void Abort() { aborted = true; if (cts != null) cts.Cancel(); }

		static HttpClient Client(TimeSpan connectTimeout)
		{
			lock (clients)
			{
				HttpClient c;
				if (!clients.TryGetValue(connectTimeout, out c))
					clients[connectTimeout] = c = new HttpClient(new SocketsHttpHandler { ConnectTimeout = connectTimeout }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				return c;
			}
		}

		static async Task<HTTPResponse> Run(HttpClient client, HttpRequestMessage msg, CancellationToken token)
		{
			using (msg)
			using (var res = await client.SendAsync(msg, token).ConfigureAwait(false))
			{
				var r = new HTTPResponse { StatusCode = (int)res.StatusCode, Message = res.ReasonPhrase };
				r.Data = await res.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				foreach (var h in res.Headers) r.Headers[h.Key] = new List<string>(h.Value);
				foreach (var h in res.Content.Headers) r.Headers[h.Key] = new List<string>(h.Value);
				return r;
			}
		}

		internal bool IsDone { get { return task.IsCompleted; } }

		internal void Finish()
		{
			if (task.Status == TaskStatus.RanToCompletion) { Response = task.Result; State = HTTPRequestStates.Finished; }
			else
			{
				var e = task.Exception != null ? task.Exception.GetBaseException() : null;
				Exception = e;
				if (aborted) State = HTTPRequestStates.Aborted;
				else if (cts.IsCancellationRequested) State = HTTPRequestStates.TimedOut;
				else if (e is TimeoutException || (e != null && e.InnerException is TimeoutException) || task.IsCanceled) State = HTTPRequestStates.ConnectionTimedOut;
				else State = HTTPRequestStates.Error;
			}
			cts.Dispose();
			if (Callback != null) Callback(this, Response);
		}
	}

	public class HTTPUpdateDelegator : MonoBehaviour
	{
		static HTTPUpdateDelegator instance;
		static readonly List<HTTPRequest> pending = new List<HTTPRequest>();

		internal static void Add(HTTPRequest request)
		{
			if (instance == null)
			{
				var go = new GameObject("HTTP Update Delegator");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<HTTPUpdateDelegator>();
			}
			pending.Add(request);
		}

		void Update()
		{
			foreach (var r in pending.FindAll(r => r.IsDone)) { pending.Remove(r); r.Finish(); }
		}
	}
}
