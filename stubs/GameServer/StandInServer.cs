// Stand-in for the game's API server: an HttpListener on 127.0.0.1 that answers each API the
// client posts (<ServerBase>/api/<group>/<name>, form field "params" = JSON) with the JSON file
// responses/<group>/<name>.json (or <name>.msgpack / <name>.igbinary, served first with that
// content type), and 404 where no file is. As every host the game names is pointed here, it also
// stands in for the asset server: an asset bundle (<path>.unity3d) that no file holds is missing
// art, answered with a blank bundle (an empty zip archive, holding no assets). It keeps the calls
// it was sent; a client that hangs up before its answer is written goes unanswered.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class StandInServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener ();
		readonly string responses;
		public readonly List<KeyValuePair<string, string>> Calls = new List<KeyValuePair<string, string>> ();

		public int Port { get; private set; }
		public string Host { get { return "127.0.0.1:" + Port; } }

		public StandInServer (string responsesFolder = null)
		{
			responses = responsesFolder ?? Path.Combine (AppContext.BaseDirectory, "responses");
			TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			listener.Prefixes.Add ("http://127.0.0.1:" + Port + "/");
			listener.Start ();
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (Exception) {
					return;
				}
				try {
					Answer (context);
				} catch (HttpListenerException) {
					// the client hung up before its answer was written (a request the game cancelled)
				}
			}
		}

		void Answer (HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			int api = path.IndexOf ("/api/", StringComparison.Ordinal);
			string name = api < 0 ? path.TrimStart ('/') : path.Substring (api + 5);
			string body = new StreamReader (context.Request.InputStream).ReadToEnd ();
			string parameters = null;
			foreach (string pair in body.Split ('&')) {
				if (pair.StartsWith ("params=", StringComparison.Ordinal))
					parameters = WebUtility.UrlDecode (pair.Substring (7));
			}
			lock (Calls)
				Calls.Add (new KeyValuePair<string, string> (name, parameters));

			// A binary answer (<api>.msgpack or <api>.igbinary) goes before the JSON one, with its content type.
			string file = null, type = "application/json";
			foreach (string ext in new[] { "msgpack", "igbinary", "json" }) {
				string candidate = Path.Combine (responses, name + "." + ext);
				if (File.Exists (candidate)) {
					file = candidate;
					type = "application/" + ext;
					break;
				}
			}
			byte[] answer = file != null ? File.ReadAllBytes (file) : Encoding.UTF8.GetBytes ("not found: " + name);
			bool blankArt = file == null && name.EndsWith (".unity3d", StringComparison.Ordinal);
			if (blankArt) {
				MemoryStream zip = new MemoryStream ();
				new ZipArchive (zip, ZipArchiveMode.Create, true).Dispose ();
				answer = zip.ToArray ();
				type = "application/octet-stream";
			}
			context.Response.StatusCode = file != null || blankArt ? 200 : 404;
			context.Response.ContentType = type;
			context.Response.OutputStream.Write (answer, 0, answer.Length);
			context.Response.Close ();
		}

		public void Dispose ()
		{
			listener.Close ();
		}
	}
}
