/*
 * Helpers for reading parameter tables. Decompresser inflates a zlib buffer and parses the UTF-8
 * JSON inside it as an array of key strings. Map wraps a dictionary keyed by the CRC32 of each
 * key's string form, Array wraps an object array, and Value wraps one element and offers explicit
 * casts. The numeric casts unbox a double first, so numbers must be stored as doubles.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;

// パラメータテーブルリーダのクラスです。
namespace ParameterTable {

	internal static class Decompresser {

		// キー情報を取得する。
		public static string[] getKeys( byte[] buffer )
		{
			// 圧縮データから、ストリームを作成します。
			MemoryStream input = new MemoryStream( buffer );
			
			MemoryStream output = new MemoryStream();
			// The true argument leaves input open for the explicit Close below. Data is inflated
			// in 2048-byte chunks until Read returns 0.
			using ( ZlibStream decompressor = new ZlibStream( input, CompressionMode.Decompress, true ) )
			{
				byte[] temp = new byte[ 2048 ];
				int read = 0;
				while ( 0 < ( read = decompressor.Read( temp, 0, temp.Length ) ) )
				{
					output.Write( temp, 0, read );
				}
				output.Flush();
				temp = null;
			}
			
			// 解凍したデータを取得出来ました。
			byte[] decompressed = output.ToArray();
			
			// ストリーム閉じます。
			input.Close();
			output.Close();
			
			// JSON文字列取得します。
			string json_string = Encoding.UTF8.GetString( decompressed );
			// A JSON root that is not an array leaves root null, and a non-string element makes
			// ToArray throw.
			System.Collections.ArrayList root = MiniJSON.JsonDecode( json_string ) as System.Collections.ArrayList; 
			return root.ToArray( typeof( string ) ) as string[];
		}
		
	}
	
	// C++ の std::map みたいなものだと思います。
	// value は Value
	public sealed class Map {
		
		/// <summary>
		/// Stored keys are CRC32 hashes, so every lookup hashes the key's ToString first.
		/// </summary>
		private Dictionary<object, object> map_;

		public Map() { map_ = null; }
		
		public Map( object value ) { assign(value); }
		
		public void assign( object value )
		{
			// The cast throws unless value is a Dictionary<object, object> or null.
			map_ = (Dictionary<object, object>)value;
		}
		
		//
		// Checks key is contained.
		//
		// @return Is key contained.
		//
		public bool ContainsKey( object key ) { return map_.ContainsKey( CRC32.Compute( key.ToString() ) ); }
		
		/// <summary>
		/// Enumeration yields the stored hash keys, not the original key names.
		/// </summary>
		public IEnumerator<KeyValuePair<Value, Value>> GetEnumerator()
		{
			foreach ( var entry in map_ )
			{
				yield return new KeyValuePair<Value, Value>( new Value(entry.Key), new Value(entry.Value) );
			}
		}
		
		//
		// Returns the value associated with the specified key.
		//
		// @return null if key is not found.
		//
		public Value this[object key]
		{
			get {
				object value;
				// e.g. map["hp"] looks up CRC32.Compute("hp"); a missing key returns null instead
				// of throwing.
				if ( !map_.TryGetValue( CRC32.Compute( key.ToString() ), out value ) ) { return null; }
				return new Value(value);
			}
		}

		public bool TryGetValue( object key, out Value result )
		{
			result = this[key];
			return (null != result);
		}

		//
		// Gets the number of elements contained in the Map.
		//
		public int Count { get { return map_.Count; } }
	}

	public sealed class Array {
		
		private object[] array_;

		/// <summary>
		/// The cast throws unless val is an object[] or null; Count and the enumerator treat a null
		/// array as empty.
		/// </summary>
		public Array( object val ) { array_ = (object[])val; }

		public Array() { array_ = null; }

		public IEnumerator<Value> GetEnumerator()
		{
			if ( null == array_ ) { yield break; }

			foreach ( var element in array_ )
			{
				yield return new Value(element);
			}
		}

		public Value this[int i]
		{
			get { return new Value(array_[i]); }
		}

		public int Count
		{
			get {
				if ( null == array_ ) { return 0; }
				return array_.Length;
			}
		}

		public object ToArray( System.Type type ) {
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList(array_);
			return arrayList.ToArray(type);
		}
		
		public bool Contains(object key) {
			// Compares with Equals on the raw elements, so a boxed int never matches a stored
			// double.
			return (System.Array.IndexOf(array_, key) >= 0);
		}
	};
	
	// C# の Variant みたいなものだと思います。
	public sealed class Value {
		private object value_;
		
		public Value( object val ) { value_ = val; }
		
		private object Ptr { get { return value_; } }
		
		/// <summary>
		/// A string is returned unchanged and any other type uses its own ToString; a null value_
		/// throws at GetType.
		/// </summary>
		public override string ToString() { 
			System.Type type = value_.GetType();
			if ( typeof(string) != type ) {
				return value_.ToString();
			} else {
				return value_ as string;
			}
		}
		
		/// <summary>
		/// Hides object.GetType with new, so through a Value reference it reports the wrapped
		/// value's type.
		/// </summary>
		public new System.Type GetType() { return value_.GetType(); }

		public static explicit operator bool( Value value ) { return (bool)value.Ptr; }
		/// <summary>
		/// Numeric casts unbox as double and then convert, truncating toward zero, e.g. 3.9 becomes
		/// 3 and -3.9 becomes -3. char goes through ushort, and a stored non-double throws
		/// InvalidCastException.
		/// </summary>
		public static explicit operator char( Value value ) { return (char)(ushort)((double)value.Ptr); }
		public static explicit operator int( Value value ) { return (int)((double)value.Ptr); }
		public static explicit operator short( Value value ) { return (short)((double)value.Ptr); }
		public static explicit operator long( Value value ) { return (long)((double)value.Ptr); }
		public static explicit operator float( Value value ) { return (float)((double)value.Ptr); }
		public static explicit operator double( Value value ) { return (double)value.Ptr; }
		public static explicit operator string( Value value ) { return value.ToString(); }

	}

}
