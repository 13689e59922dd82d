// Stand-in for the Unity engine's WWW: a real HTTP request through HttpClient (which honours HTTP_PROXY),
// run in the background; isDone turns true when it ends, and a coroutine yielding it resumes then.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		static int s_Pending;

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Text;
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		Texture2D m_Texture;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Interlocked.Increment(ref s_Pending);
			Task.Run(() => Run(postData, headers));
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_Bytes = await System.IO.File.ReadAllBytesAsync(new Uri(m_Url).LocalPath);
					return;
				}
				using var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				bool hasType = false;
				if (headers != null)
					foreach (var kv in headers)
					{
						if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							if (req.Content != null) { req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation("Content-Type", kv.Value); hasType = true; }
						}
						else if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) req.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
				if (req.Content != null && !hasType) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using HttpResponseMessage resp = await s_Client.SendAsync(req);
				m_Bytes = await resp.Content.ReadAsByteArrayAsync();
				var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				m_ResponseHeaders = rh;
				if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e is TaskCanceledException ? "Request timeout" : (e.InnerException?.Message ?? e.Message);
			}
			finally { m_Done = true; Interlocked.Decrement(ref s_Pending); }
		}

		public string url => m_Url;
		public bool isDone => m_Done;
		public string error => m_Done ? m_Error : null;
		public string text => m_Done ? (m_Text ??= DecodeText(m_Bytes)) : "";
		public Dictionary<string, string> responseHeaders => m_ResponseHeaders;

		static string DecodeText(byte[] b)
		{
			if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
			return Encoding.UTF8.GetString(b);
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); if (m_Done) m_Texture.LoadImage(m_Bytes); }
				return m_Texture;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && m_Done) tex.LoadImage(m_Bytes); }
		public AssetBundle assetBundle => m_Done && m_Error == null ? (m_Bundle ??= new AssetBundle { name = m_Url }) : null;

		/// <summary>
		/// The version is ignored and nothing is cached, so each call makes a new request. Unity
		/// keeps the download in its cache under that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

		/// <summary>
		/// Does nothing here, so a pending request keeps running after disposal. Unity's Dispose
		/// aborts it.
		/// </summary>
		public void Dispose() { }
	}
}
