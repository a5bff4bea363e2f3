// Stand-in for UnityEngine.PlayerPrefs: values kept in memory; Save writes them as JSON to
// PlayerPrefs.json in Application.persistentDataPath, and the first use reads that file back.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int> ();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float> ();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string> ();
		}

		static Store store;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Values {
			get {
				if (store == null)
					store = File.Exists (FilePath) ? JsonSerializer.Deserialize<Store> (File.ReadAllText (FilePath)) : new Store ();
				return store;
			}
		}

		static T Get<T> (Dictionary<string, T> values, string key, T defaultValue)
		{
			T v;
			return values.TryGetValue (key, out v) ? v : defaultValue;
		}
		// A key holds one value: setting it as one kind drops it as the others.
		static void Set<T> (Dictionary<string, T> values, string key, T value)
		{
			DeleteKey (key);
			values[key] = value;
		}

		public static int GetInt (string key) { return GetInt (key, 0); }
		public static int GetInt (string key, int defaultValue) { return Get (Values.Ints, key, defaultValue); }
		public static void SetInt (string key, int value) { Set (Values.Ints, key, value); }
		public static float GetFloat (string key) { return GetFloat (key, 0f); }
		public static float GetFloat (string key, float defaultValue) { return Get (Values.Floats, key, defaultValue); }
		public static void SetFloat (string key, float value) { Set (Values.Floats, key, value); }
		public static string GetString (string key) { return GetString (key, ""); }
		public static string GetString (string key, string defaultValue) { return Get (Values.Strings, key, defaultValue); }
		public static void SetString (string key, string value) { Set (Values.Strings, key, value); }

		public static bool HasKey (string key)
		{
			return Values.Ints.ContainsKey (key) || Values.Floats.ContainsKey (key) || Values.Strings.ContainsKey (key);
		}
		public static void DeleteKey (string key)
		{
			Values.Ints.Remove (key);
			Values.Floats.Remove (key);
			Values.Strings.Remove (key);
		}

		public static void Save () { File.WriteAllText (FilePath, JsonSerializer.Serialize (Values)); }
	}
}
