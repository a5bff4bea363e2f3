// Stand-in for the game's API server: an HttpListener on 127.0.0.1 that answers each API the
// client posts (<ServerBase>/api/<group>/<name>, form field "params" = JSON) with the JSON file
// responses/<group>/<name>.json (or <name>.msgpack / <name>.igbinary, served first with that
// content type), and 404 where no file is. Where the game asks one API for different answers, a
// file <name>@<key>=<value>.json answers the requests whose params hold that key with that value
// (at any depth; the first such file in name order), before <name>.json. As every host the game
// names is pointed here, it also stands in for the asset server: an asset bundle (<path>.unity3d)
// is served from the file <path>.unity3d (a zip) or, zipped on request, from the plain files
// of the folder <path>.unity3d/; one that neither holds is missing art, answered with a blank
// bundle (an empty zip archive, holding no assets). It keeps the calls it was sent; a client that
// hangs up before its answer is written goes unanswered.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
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

			string stem = Path.Combine (responses, ByParameter (name, parameters));
			// A binary answer (<api>.msgpack or <api>.igbinary) goes before the JSON one, with its content type.
			string file = null, type = "application/json";
			foreach (string ext in new[] { "msgpack", "igbinary", "json" }) {
				string candidate = stem + "." + ext;
				if (File.Exists (candidate)) {
					file = candidate;
					type = "application/" + ext;
					break;
				}
			}
			byte[] answer = file != null ? File.ReadAllBytes (file) : Encoding.UTF8.GetBytes ("not found: " + name);
			// A bundle that no file holds: its folder's plain files zipped, or missing art as a blank bundle.
			bool bundle = file == null && name.EndsWith (".unity3d", StringComparison.Ordinal);
			if (bundle) {
				MemoryStream zip = new MemoryStream ();
				if (File.Exists (stem))
					zip = new MemoryStream (File.ReadAllBytes (stem));
				else if (Directory.Exists (stem))
					ZipFile.CreateFromDirectory (stem, zip);
				else
					new ZipArchive (zip, ZipArchiveMode.Create, true).Dispose ();
				answer = zip.ToArray ();
				type = "application/octet-stream";
			}
			context.Response.StatusCode = file != null || bundle ? 200 : 404;
			context.Response.ContentType = type;
			context.Response.OutputStream.Write (answer, 0, answer.Length);
			context.Response.Close ();
		}

		// <api>@<key>=<value> for the first such answer file (in name order) whose pair the params hold, else <api>.
		string ByParameter (string name, string parameters)
		{
			string folder = Path.GetDirectoryName (Path.Combine (responses, name));
			if (parameters == null || !Directory.Exists (folder))
				return name;
			string[] files = Directory.GetFiles (folder, Path.GetFileName (name) + "@*");
			if (files.Length == 0)
				return name;
			HashSet<string> pairs = new HashSet<string> ();
			using (JsonDocument json = JsonDocument.Parse (parameters))
				Pairs (json.RootElement, pairs);
			Array.Sort (files, StringComparer.Ordinal);
			foreach (string file in files) {
				string picked = Path.GetFileNameWithoutExtension (file);
				if (pairs.Contains (picked.Substring (picked.IndexOf ('@') + 1)))
					return Path.Combine (Path.GetDirectoryName (name), picked);
			}
			return name;
		}

		static void Pairs (JsonElement parameters, HashSet<string> pairs)
		{
			foreach (JsonProperty p in parameters.EnumerateObject ()) {
				if (p.Value.ValueKind == JsonValueKind.Object)
					Pairs (p.Value, pairs);
				else
					pairs.Add (p.Name + "=" + p.Value);
			}
		}

		public void Dispose ()
		{
			listener.Close ();
		}
	}
}
