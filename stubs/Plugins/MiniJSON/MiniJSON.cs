// Stand-in for the MiniJSON plug-in: JSON text to and from Hashtable, ArrayList, double, string,
// bool and null. The parsing and writing are done by System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>Parses JSON text; null when the text is not JSON.</summary>
	public static object JsonDecode (string json)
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

	/// <summary>JsonDecode for a coroutine: one step, after which Current holds the decoded value.</summary>
	public static IEnumerator JsonDecodeAsync (string json)
	{
		yield return JsonDecode (json);
	}

	static object ToObject (JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable ();
			foreach (JsonProperty p in e.EnumerateObject ())
				table [p.Name] = ToObject (p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList ();
			foreach (JsonElement item in e.EnumerateArray ())
				list.Add (ToObject (item));
			return list;
		case JsonValueKind.String:
			return e.GetString ();
		case JsonValueKind.Number:
			return e.GetDouble ();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	/// <summary>Writes a value (dictionaries, lists, strings, numbers, bools, null) as JSON text.</summary>
	public static string JsonEncode (object json)
	{
		using (MemoryStream ms = new MemoryStream ()) {
			using (Utf8JsonWriter w = new Utf8JsonWriter (ms, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write (w, json);
			return Encoding.UTF8.GetString (ms.ToArray ());
		}
	}

	static void Write (Utf8JsonWriter w, object o)
	{
		if (o == null) {
			w.WriteNullValue ();
		} else if (o is string) {
			w.WriteStringValue ((string)o);
		} else if (o is bool) {
			w.WriteBooleanValue ((bool)o);
		} else if (o is IDictionary) {
			w.WriteStartObject ();
			foreach (DictionaryEntry entry in (IDictionary)o) {
				w.WritePropertyName (entry.Key.ToString ());
				Write (w, entry.Value);
			}
			w.WriteEndObject ();
		} else if (o is IEnumerable) {
			w.WriteStartArray ();
			foreach (object item in (IEnumerable)o)
				Write (w, item);
			w.WriteEndArray ();
		} else if (o is char) {
			w.WriteStringValue (o.ToString ());
		} else if (o is IConvertible && !(o is Enum)) {
			w.WriteNumberValue (Convert.ToDouble (o, System.Globalization.CultureInfo.InvariantCulture));
		} else {
			w.WriteStringValue (o.ToString ());
		}
	}
}
