// Stand-in for the second MiniJSON flavour: JSON text to Dictionary<string, object>,
// List<object>, long (whole numbers), double, string, bool and null, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON2
{
	public static class Json
	{
		/// <summary>Parses JSON text; null when the text is not JSON.</summary>
		public static object Deserialize (string json)
		{
			if (json == null)
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse (json))
					return ToObject (doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> table = new Dictionary<string, object> ();
				foreach (JsonProperty p in e.EnumerateObject ())
					table[p.Name] = ToObject (p.Value);
				return table;
			case JsonValueKind.Array:
				List<object> list = new List<object> ();
				foreach (JsonElement item in e.EnumerateArray ())
					list.Add (ToObject (item));
				return list;
			case JsonValueKind.String:
				return e.GetString ();
			case JsonValueKind.Number:
				long l;
				return e.TryGetInt64 (out l) ? (object)l : e.GetDouble ();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
