// Stand-in for UnityEngine's Screen, Resolution, SystemInfo, iPhoneSettings, QualitySettings and
// Caching: a 640x960 portrait screen that SetResolution changes; the cache is a folder of files.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout;

		/// <summary>
		/// Gives the screen's own size, whereas a windowed Unity player reports the desktop's
		/// resolution here.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// fullscreen is ignored; only width and height change.
		/// </summary>
		public static void SetResolution (int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed text, not the model of the device Unity runs on.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString (); } }
	}

	public static class iPhoneSettings
	{
		public static string systemVersion { get { return Environment.OSVersion.Version.ToString (); } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	// WWW.LoadFromCacheOrDownload keeps each download here, named by its URL and version.
	public static class Caching
	{
		public static long maximumAvailableDiskSpace = 4L << 30;
		public static int expirationDelay = 150 * 24 * 60 * 60;
		public static bool enabled = true;
		public static bool ready { get { return true; } }

		internal static string Folder {
			get {
				string path = Path.Combine (Application.temporaryCachePath, "www");
				Directory.CreateDirectory (path);
				return path;
			}
		}
		internal static string FileFor (string url, int version)
		{
			return Path.Combine (Folder, Convert.ToHexString (SHA1.HashData (Encoding.UTF8.GetBytes (url))) + "." + version);
		}

		public static long spaceOccupied {
			get {
				long total = 0;
				foreach (FileInfo f in new DirectoryInfo (Folder).GetFiles ()) total += f.Length;
				return total;
			}
		}
		public static long spaceFree { get { return Math.Max (0L, maximumAvailableDiskSpace - spaceOccupied); } }

		public static bool CleanCache ()
		{
			foreach (string f in Directory.GetFiles (Folder)) File.Delete (f);
			return true;
		}
	}
}
