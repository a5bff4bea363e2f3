/*
 * Decodes MsgPack bytes into plain .NET values: every number becomes a double, raw bytes become
 * UTF-8 strings, and arrays and maps both become Hashtables. The public Unpack wraps the bytes in
 * a MemoryStream and hands that stream down the recursion so CheckLength can compare each declared
 * length with the bytes left.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

using System.Text;

namespace MsgPack
{
	public class ResponseUnpacker
	{
		public ResponseUnpacker ()
		{
		}

		#region -- Deserializer --
	
		// Core implementation of deserialization
		private static object Unpack (MsgPackReader reader)
		{
			return Unpack (reader, null);
		}

		// A declared length can never exceed the bytes left in a seekable source
		private static void CheckLength (Stream strm, long length)
		{
			// Example: a 10-byte stream at position 4 has 6 bytes left, so a declared length of 8
			// throws FormatException before any buffer is allocated; with a null stream only
			// negative lengths are rejected.
			if (length < 0 || (strm != null && strm.CanSeek && length > strm.Length - strm.Position))
				throw new FormatException ();
		}

		private static object Unpack (MsgPackReader reader, Stream strm)
		{
			if (!reader.Read ())
				throw new FormatException ();
	
			switch (reader.Type) {
		 
			case TypePrefixes.NegativeFixNum:
			case TypePrefixes.PositiveFixNum:
				return (double)reader.ValueSigned;
		 
			case TypePrefixes.Int8:
				return (double)reader.ValueSigned;

			case TypePrefixes.Int16:
				return (double)reader.ValueSigned;
	 
			case TypePrefixes.Int32:
				return (double)reader.ValueSigned;
			case TypePrefixes.Int64:
				return (double)reader.ValueSigned64;

			case TypePrefixes.UInt8:
				return (double)reader.ValueUnsigned;
			case TypePrefixes.UInt16:
				return (double)reader.ValueUnsigned;
			case TypePrefixes.UInt32:
				return (double)reader.ValueUnsigned;
			case TypePrefixes.UInt64:
				// Values above 2^53 lose precision in the conversion to double.
				return (double)reader.ValueUnsigned64;

			case TypePrefixes.True:
				return true;
		 
			case TypePrefixes.False:
				return false;
		 
			case TypePrefixes.Float:
				return (double)reader.ValueFloat;
			case TypePrefixes.Double:
				return reader.ValueDouble;
		 
			case TypePrefixes.Nil:
				return null;
		 
			case TypePrefixes.Raw16:
			case TypePrefixes.Raw32:
			case TypePrefixes.FixRaw:
				CheckLength (strm, reader.Length);
				byte[] rawbyte = new byte[reader.Length];
				reader.ReadValueRaw( rawbyte, 0, rawbyte.Length );
				// The whole buffer is decoded, so a trailing \0 stays in the string.
				return System.Text.Encoding.UTF8.GetString(rawbyte, 0, (int)reader.Length);

			case TypePrefixes.Array16:
			case TypePrefixes.Array32:
			case TypePrefixes.FixArray:
				CheckLength (strm, reader.Length);
				int arrayLength = (int) reader.Length;
				// Arrays come back as a Hashtable keyed by int index: a three-item array yields
				// keys 0, 1 and 2.
				Hashtable arrayResult = new Hashtable(arrayLength);
				for (int i = 0; i < arrayLength; i++)
					arrayResult [ i ] = Unpack (reader, strm);
				return arrayResult;
		 
			case TypePrefixes.Map16:
			case TypePrefixes.Map32:
			case TypePrefixes.FixMap:
				CheckLength (strm, reader.Length);
				int mapLength = (int) reader.Length;
				Hashtable dict = new Hashtable(mapLength);
				for (int i = 0; i < mapLength; i++) {
					object key = Unpack (reader, strm);
					object val = Unpack (reader, strm);
					// Entries whose key decodes to nil are skipped, so the result can hold fewer
					// than mapLength entries; a repeated key makes Hashtable.Add throw
					// ArgumentException.
					if( key != null ) {
						dict.Add (key, val);
					}
				}
				return dict;
			}
			throw new FormatException ();
		}

		public static object Unpack ( byte[] bytes )
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream( bytes );
			MsgPackReader reader = new MsgPackReader (ms);
			return Unpack (reader, ms);
		}
		#endregion
	}
}
