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
	/// <summary>
	/// This stub declares only Post. BestHTTP's enum also has Get, Head, Put, Delete and other
	/// methods.
	/// </summary>
	public enum HTTPMethods : byte { Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPResponse
	{
		internal int StatusCode;
		internal byte[] Data;
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
	}

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		readonly Uri uri;
		readonly HTTPMethods methodType;
		readonly OnRequestFinishedDelegate callback;
		Task<HTTPResponse> task;
		CancellationTokenSource cts;

		public byte[] RawData { get; set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) { this.uri = uri; this.methodType = methodType; this.callback = callback; }

		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			var msg = new HttpRequestMessage(new HttpMethod(methodType.ToString().ToUpperInvariant()), uri);
			if (RawData != null) msg.Content = new ByteArrayContent(RawData);
			foreach (var h in headers)
				if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
					msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
			task = Run(msg, cts.Token);
			HTTPUpdateDelegator.Add(this);
			return this;
		}

		static async Task<HTTPResponse> Run(HttpRequestMessage msg, CancellationToken token)
		{
			using (msg)
			using (var res = await client.SendAsync(msg, token).ConfigureAwait(false))
				return new HTTPResponse { StatusCode = (int)res.StatusCode, Data = await res.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false) };
		}

		internal bool IsDone { get { return task.IsCompleted; } }

		internal void Finish()
		{
			cts.Dispose();
			if (callback != null) callback(this, task.Status == TaskStatus.RanToCompletion ? task.Result : null);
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
