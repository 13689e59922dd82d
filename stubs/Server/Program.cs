// Stand-in for the game's servers, on 127.0.0.1: the ref server that RefFactory posts to (see
// RefServer), the stats collector that StatEngine posts to (http://collect.stats.example/batch/),
// and the payment server's text files that MainGame and AssetsVer download
// (products_new2.txt, versions_new_2.txt) and the asset bundle that list names (main_bundle.bdl).
// A minimal HTTP/1.1 server: the game reaches its fixed hosts through HTTP_PROXY, so requests come
// in proxy form (GET http://host/path HTTP/1.1); origin form (GET /path, Host header) is taken too.
// Each request is logged in one line.
//
//   dotnet run --project stubs/Server -- [--port N] [--data DIR]
//
// DIR (default: a new temp folder) keeps state.json (players, storage, scores, incomes, links,
// requests) and stats.log. DIR/files/NAME and DIR/lists/NAME, when present, are used instead of the
// shipped files/NAME and lists/NAME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
	public static class Program
	{
		static RefServer api;
		static string dataDir;
		static string shippedDir;
		static readonly object logLock = new object();

		public static int Main(string[] args)
		{
			int port = 18080;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--data") dataDir = Path.GetFullPath(args[++i]);
			}
			if (dataDir == null)
				dataDir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dataDir);
			shippedDir = AppContext.BaseDirectory;
			api = new RefServer(dataDir);

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Server listening on 127.0.0.1:" + port + ", data in " + dataDir);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				// A thread of its own: a kept-alive connection blocks it while waiting for its next
				// request, which on the thread pool would hold up the game's own requests.
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		public static void Log(string line)
		{
			lock (logLock)
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + line);
		}

		/// <summary>A file from DIR/folder when there, else the shipped one; null when neither exists.</summary>
		public static string FindFile(string folder, string name)
		{
			foreach (string root in new[] { dataDir, shippedDir })
			{
				string p = Path.Combine(root, folder, name);
				if (File.Exists(p))
					return p;
			}
			return null;
		}

		class Request
		{
			public string Method, Host, Path, Query, Version;
			public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public byte[] Body = new byte[0];
		}

		static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					while (true)
					{
						Request r = ReadRequest(stream);
						if (r == null)
							return;
						int status;
						string type;
						byte[] body;
						string note;
						try
						{
							Route(r, out status, out type, out body, out note);
						}
						catch (Exception e)
						{
							status = 500; type = "text/plain"; body = Encoding.UTF8.GetBytes(e.Message); note = e.GetType().Name + ": " + e.Message;
						}
						Log(r.Method + " http://" + r.Host + r.Path + (r.Query.Length > 0 ? "?" + r.Query : "") + " -> " + status + (note != null ? " " + note : ""));
						bool close = r.Version == "HTTP/1.0" || (r.Headers.TryGetValue("Connection", out string c) && c.Equals("close", StringComparison.OrdinalIgnoreCase));
						var head = new StringBuilder();
						head.Append("HTTP/1.1 ").Append(status).Append(' ').Append(Reason(status)).Append("\r\n");
						head.Append("Content-Type: ").Append(type).Append("\r\n");
						head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
						head.Append("Connection: ").Append(close ? "close" : "keep-alive").Append("\r\n\r\n");
						byte[] hb = Encoding.ASCII.GetBytes(head.ToString());
						stream.Write(hb, 0, hb.Length);
						stream.Write(body, 0, body.Length);
						if (close)
							return;
					}
				}
				catch (IOException) { }
			}
		}

		static Request ReadRequest(NetworkStream stream)
		{
			var head = new MemoryStream();
			int matched = 0;
			while (matched < 4)
			{
				int b = stream.ReadByte();
				if (b < 0)
					return null;
				head.WriteByte((byte)b);
				matched = (b == (matched % 2 == 0 ? '\r' : '\n')) ? matched + 1 : (b == '\r' ? 1 : 0);
			}
			string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
			string[] first = lines[0].Split(' ');
			var r = new Request { Method = first[0], Version = first.Length > 2 ? first[2] : "HTTP/1.0" };
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon > 0)
					r.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
			}
			string target = first[1];
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				var u = new Uri(target);
				r.Host = u.Host.ToLowerInvariant();
				target = u.PathAndQuery;
			}
			else
			{
				r.Headers.TryGetValue("Host", out string h);
				r.Host = (h ?? "").Split(':')[0].ToLowerInvariant();
			}
			int q = target.IndexOf('?');
			r.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
			r.Query = q < 0 ? "" : target.Substring(q + 1);
			if (r.Headers.TryGetValue("Content-Length", out string len) && int.Parse(len, CultureInfo.InvariantCulture) > 0)
			{
				if (r.Headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				{
					byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
					stream.Write(cont, 0, cont.Length);
				}
				r.Body = new byte[int.Parse(len, CultureInfo.InvariantCulture)];
				int got = 0;
				while (got < r.Body.Length)
				{
					int n = stream.Read(r.Body, got, r.Body.Length - got);
					if (n <= 0)
						return null;
					got += n;
				}
			}
			return r;
		}

		/// <summary>
		/// The stats host takes stats posts; the ref server hosts (and this server's own address,
		/// for origin-form requests) take the JSON endpoints; any GET elsewhere is a file by name.
		/// </summary>
		static void Route(Request r, out int status, out string type, out byte[] body, out string note)
		{
			bool local = r.Host == "127.0.0.1" || r.Host == "localhost";
			note = null;
			if (r.Method == "POST" && (r.Host == "collect.stats.example" || (local && r.Path.StartsWith("/batch"))))
			{
				note = CollectStats(r.Body);
				status = 200; type = "text/plain"; body = Encoding.UTF8.GetBytes("OK");
				return;
			}
			if (r.Method == "POST" && (RefServer.IsApiHost(r.Host) || local) && api.Knows(r.Path))
			{
				string answer = api.Handle(r.Path, Encoding.UTF8.GetString(r.Body), out note);
				status = 200; type = "application/json; charset=utf-8"; body = Encoding.UTF8.GetBytes(answer);
				return;
			}
			if (r.Method == "GET")
			{
				string name = Path.GetFileName(r.Path);
				string file = name.Length > 0 ? FindFile("files", name) : null;
				if (file != null)
				{
					status = 200;
					type = name.EndsWith(".txt") ? "text/plain; charset=utf-8" : "application/octet-stream";
					body = File.ReadAllBytes(file);
					return;
				}
			}
			status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("Not found");
		}

		/// <summary>StatEngine's batch: a JSON array of events, appended to DIR/stats.log.</summary>
		static string CollectStats(byte[] body)
		{
			string text = Encoding.UTF8.GetString(body);
			string count;
			try { count = Newtonsoft.Json.Linq.JArray.Parse(text).Count + " events"; }
			catch (Newtonsoft.Json.JsonException) { count = "unparsed batch, " + body.Length + " bytes"; }
			lock (logLock)
				File.AppendAllText(Path.Combine(dataDir, "stats.log"), text + "\n");
			return count;
		}

		static string Reason(int status)
		{
			return status == 200 ? "OK" : status == 404 ? "Not Found" : "Internal Server Error";
		}
	}
}
