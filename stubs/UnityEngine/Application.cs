// Stand-in for UnityEngine.Application: scene changes go through the frame loop (Engine.cs); the rest is recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static readonly string home = Path.Combine (Path.GetTempPath (), "unity-player");

		public static string loadedLevelName { get; internal set; }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		public static string dataPath { get { return Folder ("Data"); } }
		public static string persistentDataPath { get { return Folder ("persistent"); } }
		public static string temporaryCachePath { get { return Folder ("cache"); } }
		public static string streamingAssetsPath { get { return Folder ("Data/StreamingAssets"); } }

		static Application () { loadedLevelName = ""; }

		/// <summary>
		/// Every path here is a folder under the system temp directory, made on first use, not the
		/// player's own data folders.
		/// </summary>
		static string Folder (string name)
		{
			string path = Path.Combine (home, name);
			Directory.CreateDirectory (path);
			return path.Replace ('\\', '/');
		}

		// takes place at the end of the frame
		public static void LoadLevel (string name) { Engine.pendingLevel = name; }

		public static void OpenURL (string url)
		{
			Engine.OpenedURLs.Add (url);
			Console.WriteLine ("open url: " + url);
		}
		public static void ExternalCall (string functionName, params object[] args)
		{
			Console.WriteLine ("external call: " + functionName + "(" + string.Join (", ", args) + ")");
		}
		public static void ExternalEval (string script) { Console.WriteLine ("external eval: " + script); }
		/// <summary>
		/// Writes nothing, whereas Unity saves a PNG under that name.
		/// </summary>
		public static void CaptureScreenshot (string filename) { }
		public static void Quit () { Engine.Quit (); }

		public delegate void LogCallback (string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		// one callback at a time; null removes it
		public static void RegisterLogCallback (LogCallback handler) { logCallback = handler; }
	}
}
