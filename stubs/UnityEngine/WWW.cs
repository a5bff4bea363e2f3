// Stand-in for UnityEngine's WWW, WWWForm, AssetBundle and AssetBundleRequest: real HTTP through
// HttpClient on a background task (file:// reads a local file); an asset bundle is a zip archive
// whose files become assets as Resources makes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient ();

		readonly CancellationTokenSource cancel = new CancellationTokenSource ();
		volatile bool done;
		long received, expected;
		string failure;
		byte[] body = new byte[0];
		Dictionary<string, string> headersIn = new Dictionary<string, string> ();

		public string url { get; private set; }

		/// <summary>Not Unity's: the setting that points every http request at this machine (host:port), as a device's network would; null sends requests where their URL says.</summary>
		public static string RedirectHost;

		public WWW (string url) : this (url, null, null) { }
		public WWW (string url, WWWForm form) : this (url, form.data, form.headers) { }
		public WWW (string url, byte[] postData, Hashtable headers) : this (url, postData, headers, null) { }

		WWW (string url, byte[] postData, Hashtable headers, string cacheFile)
		{
			this.url = url;
			Task.Run (() => Fetch (postData, headers, cacheFile));
		}

		// A download kept by URL and version in the Caching folder: served from there when present.
		public static WWW LoadFromCacheOrDownload (string url, int version)
		{
			string file = Caching.FileFor (url, version);
			if (Caching.enabled && File.Exists (file)) return new WWW (new Uri (file).AbsoluteUri);
			return new WWW (url, null, null, Caching.enabled ? file : null);
		}

		async Task Fetch (byte[] postData, Hashtable headers, string cacheFile)
		{
			try {
				if (url.StartsWith ("file://", StringComparison.OrdinalIgnoreCase)) {
					string path = new Uri (url).LocalPath;
					if (File.Exists (path)) body = File.ReadAllBytes (path);
					else failure = "Couldn't open file " + path;
					return;
				}
				string target = url;
				if (RedirectHost != null && url.StartsWith ("http", StringComparison.OrdinalIgnoreCase)) {
					Uri uri = new Uri (url);
					target = uri.Scheme + "://" + RedirectHost + uri.PathAndQuery;
				}
				HttpRequestMessage request = new HttpRequestMessage (postData != null ? HttpMethod.Post : HttpMethod.Get, target);
				if (postData != null) request.Content = new ByteArrayContent (postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers) {
						string name = h.Key.ToString (), value = h.Value.ToString ();
						if (request.Headers.TryAddWithoutValidation (name, value)) continue;
						if (request.Content != null) {
							request.Content.Headers.Remove (name);
							request.Content.Headers.TryAddWithoutValidation (name, value);
						}
					}
				using (HttpResponseMessage response = await client.SendAsync (request, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
					// Unity hands the response's header names in capitals.
					Dictionary<string, string> seen = new Dictionary<string, string> ();
					seen["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) seen[h.Key.ToUpperInvariant ()] = string.Join (", ", h.Value);
					foreach (var h in response.Content.Headers) seen[h.Key.ToUpperInvariant ()] = string.Join (", ", h.Value);
					headersIn = seen;
					expected = response.Content.Headers.ContentLength ?? 0;
					MemoryStream all = new MemoryStream ();
					using (Stream s = await response.Content.ReadAsStreamAsync (cancel.Token)) {
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await s.ReadAsync (buffer, 0, buffer.Length, cancel.Token)) > 0) {
							all.Write (buffer, 0, n);
							Interlocked.Add (ref received, n);
						}
					}
					body = all.ToArray ();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					else if (cacheFile != null) File.WriteAllBytes (cacheFile, body);
				}
			} catch (Exception e) {
				failure = e.Message;
			} finally {
				done = true;
			}
		}

		// The coroutine runner waits on isDone.
		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public float progress {
			get {
				if (done) return 1f;
				long got = Interlocked.Read (ref received);
				return expected > 0 ? Math.Min (0.99f, (float)got / expected) : 0f;
			}
		}
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text {
			get {
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString (b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return done ? headersIn : new Dictionary<string, string> (); } }

		// A blank texture of the image's size (read from a PNG header).
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D (2, 2);
				t.LoadImage (bytes);
				return t;
			}
		}
		public AssetBundle assetBundle { get { return AssetBundle.FromZip (bytes); } }

		// The clip is ready once the download is done; its length is read from a WAV body.
		public AudioClip GetAudioClip (bool threeD, bool stream, AudioType audioType)
		{
			return new AudioClip (Path.GetFileNameWithoutExtension (url.Split ('?')[0]), this);
		}

		public void Dispose () { cancel.Cancel (); }

		// As a URL's query wants it: UTF-8, %XX, a space as '+'.
		public static string EscapeURL (string s) { return Uri.EscapeDataString (s).Replace ("%20", "+"); }
		public static string UnEscapeURL (string s) { return Uri.UnescapeDataString (s.Replace ('+', ' ')); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		readonly List<string[]> files = new List<string[]> ();
		readonly List<byte[]> fileData = new List<byte[]> ();
		readonly string boundary = Guid.NewGuid ().ToString ("N");

		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
		public void AddBinaryData (string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add (new[] { fieldName, fileName, mimeType });
			fileData.Add (contents);
		}

		// url-encoded, or multipart once binary data is added
		public Hashtable headers {
			get {
				Hashtable h = new Hashtable ();
				h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"";
				return h;
			}
		}

		public byte[] data {
			get {
				if (files.Count == 0) {
					List<string> pairs = fields.ConvertAll (f => WWW.EscapeURL (f.Key) + "=" + WWW.EscapeURL (f.Value));
					return Encoding.UTF8.GetBytes (string.Join ("&", pairs));
				}
				MemoryStream m = new MemoryStream ();
				Action<string> put = s => { byte[] b = Encoding.UTF8.GetBytes (s); m.Write (b, 0, b.Length); };
				foreach (KeyValuePair<string, string> f in fields)
					put ("--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\""
						+ f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				for (int i = 0; i < files.Count; i++) {
					put ("--" + boundary + "\r\nContent-Type: " + files[i][2] + "\r\nContent-disposition: form-data; name=\""
						+ files[i][0] + "\"; filename=\"" + files[i][1] + "\"\r\n\r\n");
					m.Write (fileData[i], 0, fileData[i].Length);
					put ("\r\n");
				}
				put ("--" + boundary + "--\r\n");
				return m.ToArray ();
			}
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object> (StringComparer.OrdinalIgnoreCase);
		readonly List<Object> all = new List<Object> ();

		// null for data that is not a zip archive, as Unity gives for data that is not a bundle
		internal static AssetBundle FromZip (byte[] data)
		{
			if (data.Length < 4 || data[0] != 'P' || data[1] != 'K') return null;
			AssetBundle bundle = new AssetBundle ();
			using (ZipArchive zip = new ZipArchive (new MemoryStream (data), ZipArchiveMode.Read)) {
				foreach (ZipArchiveEntry e in zip.Entries) {
					if (e.FullName.EndsWith ("/")) continue;
					MemoryStream m = new MemoryStream ();
					using (Stream s = e.Open ()) s.CopyTo (m);
					string stem = Path.GetFileNameWithoutExtension (e.Name);
					Object asset = Resources.Make (stem, Path.GetExtension (e.Name), m.ToArray ()) ?? new TextAsset (stem, m.ToArray ());
					bundle.all.Add (asset);
					// found by the archive path, the file name or the name without extension
					bundle.assets[e.FullName] = asset;
					bundle.assets[e.Name] = asset;
					bundle.assets[stem] = asset;
				}
			}
			return bundle;
		}

		// A prefab (no zip file holds one) is served from Engine.Prefabs, as Resources.Load serves it.
		public bool Contains (string name) { return assets.ContainsKey (name) || Engine.Prefabs.ContainsKey (name); }
		public Object Load (string name) { return Load (name, typeof (Object)); }
		public Object Load (string name, Type type)
		{
			Object asset;
			if (!assets.TryGetValue (name, out asset)) Engine.Prefabs.TryGetValue (name, out asset);
			return asset != null && type.IsInstanceOfType (asset) ? asset : null;
		}
		public Object[] LoadAll () { return all.ToArray (); }
		public AssetBundleRequest LoadAsync (string name, Type type) { return new AssetBundleRequest (Load (name, type)); }
		public void Unload (bool unloadAllLoadedObjects)
		{
			assets.Clear ();
			all.Clear ();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest (Object asset) { this.asset = asset; finished = true; }
		public Object asset { get; private set; }
	}
}
