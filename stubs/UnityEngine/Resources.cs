// Stand-in for UnityEngine.Resources: serves the files of the project's Resources/ folder (or the
// folder the UNITY_RESOURCES variable names): text files as TextAsset, images as Texture2D (size
// read from a PNG header, blank pixels), sounds as AudioClip (length read from a WAV header).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object> ();
		static string root;

		// The folder: UNITY_RESOURCES, else Resources/ beside the Game.sln found above the program.
		static string Root {
			get {
				if (root != null) return root;
				string env = Environment.GetEnvironmentVariable ("UNITY_RESOURCES");
				if (!string.IsNullOrEmpty (env)) return root = env;
				for (DirectoryInfo d = new DirectoryInfo (AppContext.BaseDirectory); d != null; d = d.Parent)
					if (File.Exists (Path.Combine (d.FullName, "Game.sln"))) return root = Path.Combine (d.FullName, "Resources");
				return root = Path.Combine (AppContext.BaseDirectory, "Resources");
			}
		}

		public static Object Load (string path) { return Load (path, typeof (Object)); }

		// path has no extension, as in Unity; the first file of that name is served.
		public static Object Load (string path, Type systemTypeInstance)
		{
			Object prefab;
			if (Engine.Prefabs.TryGetValue (path, out prefab) && systemTypeInstance.IsInstanceOfType (prefab)) return prefab;
			string full = Path.Combine (Root, path.Replace ('\\', '/'));
			string dir = Path.GetDirectoryName (full), stem = Path.GetFileName (full);
			if (!Directory.Exists (dir)) return null;
			foreach (string file in Directory.GetFiles (dir, stem + ".*")) {
				if (Path.GetFileNameWithoutExtension (file) != stem) continue;
				Object asset;
				if (!loaded.TryGetValue (file, out asset)) {
					asset = Make (stem, Path.GetExtension (file), File.ReadAllBytes (file));
					if (asset == null) continue;
					loaded[file] = asset;
				}
				if (systemTypeInstance.IsInstanceOfType (asset)) return asset;
			}
			return null;
		}

		// An editor call: the path is taken from the project's folder.
		public static Object LoadAssetAtPath (string assetPath, Type type)
		{
			string file = Path.Combine (Path.GetDirectoryName (Root), assetPath);
			if (!File.Exists (file)) return null;
			Object asset = Make (Path.GetFileNameWithoutExtension (file), Path.GetExtension (file), File.ReadAllBytes (file));
			return type.IsInstanceOfType (asset) ? asset : null;
		}

		public static void UnloadAsset (Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>> (loaded))
				if (ReferenceEquals (pair.Value, assetToUnload)) loaded.Remove (pair.Key);
		}

		public static AsyncOperation UnloadUnusedAssets ()
		{
			loaded.Clear ();
			return new AsyncOperation { finished = true };
		}

		// The asset a file of this kind makes; null for a kind the stand-in does not serve.
		internal static Object Make (string name, string extension, byte[] data)
		{
			switch (extension.ToLowerInvariant ()) {
			case ".txt": case ".json": case ".bytes": case ".xml": case ".csv": case ".html": case ".htm":
				return new TextAsset (name, data);
			case ".png": case ".jpg": case ".jpeg": case ".tga":
				Texture2D texture = new Texture2D (2, 2);
				texture.LoadImage (data);
				texture.name = name;
				return texture;
			case ".wav": case ".mp3": case ".ogg":
				return new AudioClip (name, WavLength (data));
			}
			return null;
		}

		// Seconds of sound in a WAV file (data size over bytes a second); 0 when it is not one.
		internal static float WavLength (byte[] d)
		{
			if (d == null || d.Length < 44 || Encoding.ASCII.GetString (d, 0, 4) != "RIFF") return 0f;
			int byteRate = BitConverter.ToInt32 (d, 28);
			for (int at = 12, size; at + 8 <= d.Length && (size = BitConverter.ToInt32 (d, at + 4)) >= 0; at += 8 + size)
				if (Encoding.ASCII.GetString (d, at, 4) == "data")
					return byteRate > 0 ? (float)size / byteRate : 0f;
			return 0f;
		}
	}
}
