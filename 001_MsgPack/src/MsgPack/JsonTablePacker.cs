using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using System.Text;

namespace MsgPack
{
	/// <summary>
	/// Converts object graphs to MessagePack and back. When reading, numbers become double, except
	/// map keys, which keep a native type so uint and string keys come through unchanged.
	/// </summary>
	public class JsonTablePacker
	{
		public JsonTablePacker ()
		{
		}
	
		/// <summary>
		/// Serializes the specified object and writes bytes to the specified stream.
		/// </summary>
		public void Pack (Stream strm, object o)
		{
			MsgPackWriter writer = new MsgPackWriter (strm);
			Pack (writer, o);
		}
		
		/// <summary>
		/// Serializes the specified object and return the bytes.
		/// </summary>
		public byte[] Pack (object o)
		{
			using (MemoryStream strm = new MemoryStream ()) {
				Pack (strm, o);
				return strm.ToArray ();
			}
		}
	
		/// <summary>
		/// Strings are tested before IDictionary and arrays. A byte[] is written as one raw value,
		/// not as an array of numbers.
		/// </summary>
		private void Pack (MsgPackWriter writer, object o)
		{
			if (o == null) {
				writer.WriteNil ();
				return;
			}
	
			Type type = o.GetType ();
			if (type.IsPrimitive) {
				if (type.Equals (typeof(int))) {
					writer.Write ((int)o);
				} else if (type.Equals (typeof(uint))) {
					writer.Write ((uint)o);
				} else if (type.Equals (typeof(float))) {
					writer.Write ((float)o);
				} else if (type.Equals (typeof(double))) {
					writer.Write ((double)o);
				} else if (type.Equals (typeof(long))) {
					writer.Write ((long)o);
				} else if (type.Equals (typeof(ulong))) {
					writer.Write ((ulong)o);
				} else if (type.Equals (typeof(bool))) {
					writer.Write ((bool)o);
				} else if (type.Equals (typeof(byte))) {
					writer.Write ((byte)o);
				} else if (type.Equals (typeof(sbyte))) {
					writer.Write ((sbyte)o);
				} else if (type.Equals (typeof(short))) {
					writer.Write ((short)o);
				} else if (type.Equals (typeof(ushort))) {
					writer.Write ((ushort)o);
				} else {
					throw new NotSupportedException ();
				}
				return;
			}
	
			if (o is string) {
				writer.Write ((string)o);
				return;
			}
	
			// Map entries are written key then value, in the dictionary's enumeration order.
			IDictionary dictionary = o as IDictionary;
			if (dictionary != null) {
				writer.WriteMapHeader (dictionary.Count);
				foreach (DictionaryEntry entry in dictionary) {
					Pack (writer, entry.Key);
					Pack (writer, entry.Value);
				}
				return;
			}
	
			if (type.IsArray) {
				Array array = (Array)o;
				Type elementType = type.GetElementType ();
				// is KeyValuePair
				if (elementType.IsGenericType &&
					elementType.GetGenericTypeDefinition ().Equals (KeyValuePairDefinitionType)) {
					PropertyInfo key = elementType.GetProperty ("Key");
					PropertyInfo val = elementType.GetProperty ("Value");
					writer.WriteMapHeader (array.Length);
					for (int i = 0; i < array.Length; i++) {
						object item = array.GetValue (i);
						Pack (writer, key.GetValue (item, null));
						Pack (writer, val.GetValue (item, null));
					}
					return;
				}
				// is Byte[]
				if (elementType.Equals (typeof(byte))) {
					writer.Write ((byte[])o);
					return;
				}
	
				writer.WriteArrayHeader (array.Length);
				for (int i = 0; i < array.Length; i++) {
					Pack (writer, array.GetValue (i));
				}
				return;
			}

			// Lists (a JSON array comes as List<object>) are written as arrays.
			IList list = o as IList;
			if (list != null) {
				writer.WriteArrayHeader (list.Count);
				foreach (object item in list) {
					Pack (writer, item);
				}
				return;
			}
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Element types are compared by generic definition, so KeyValuePair with any key and value
		/// types matches.
		/// </summary>
		private static Type KeyValuePairDefinitionType = typeof(KeyValuePair<,>).GetGenericTypeDefinition ();


		#region -- Deserializer --

		/// <summary>
		/// Unpacks an object from the specified stream.
		/// </summary>
		public object Unpack (Stream strm)
		{
			MsgPackReader reader = new MsgPackReader (strm);
			return Unpack (reader, false, strm);
		}

		/// <summary>
		/// Unpacks an object from the specified buffer.
		/// </summary>
		/// <param name="buf">A buffer that contains serialized data.</param>
		/// <param name="offset">Begining position at the buffer.</param>
		/// <param name="size">Expected total size of data.</param>
		public object Unpack (byte[] buf, int offset, int size)
		{
			// offset and size bound what is read, and what CheckLength counts as the bytes left.
			using (MemoryStream strm = new MemoryStream (buf, offset, size)) {
				return Unpack (strm);
			}
		}
		/// <summary>
		/// Unpacks an object from the specified buffer.
		/// </summary>
		/// <param name="buf">A buffer that contains serialized data.</param>
		public object Unpack (byte[] buf)
		{
			return Unpack (buf, 0, buf.Length);
		}
	
		// Core implementation of deserialization
		private object Unpack (MsgPackReader reader)
		{
			// No stream is passed on, so lengths read through here are only checked for being
			// negative.
			return Unpack (reader, false);
		}

		//Core implementation of deserialization (isNative=true:
		//decode int, unit, double by native, no convert to double)
		private object Unpack (MsgPackReader reader, bool isNative)
		{
			return Unpack (reader, isNative, null);
		}

		// A declared length can never exceed the bytes left in a seekable source
		private static void CheckLength (Stream strm, long length)
		{
			// Each element or byte takes at least one byte of input, so a count above the bytes
			// left cannot be valid. Streams that are null or can't seek skip the upper bound.
			if (length < 0 || (strm != null && strm.CanSeek && length > strm.Length - strm.Position))
				throw new FormatException ();
		}

		/// <summary>
		/// With isNative, integers come back as uint (UInt64 as ulong) and Float as float.
		/// Otherwise every number is widened to double. Only map keys are read native; nested
		/// values never are.
		/// </summary>
		private object Unpack (MsgPackReader reader, bool isNative, Stream strm)
		{
			if (!reader.Read ())
				throw new FormatException ();
	
			switch (reader.Type) {
			 
			case TypePrefixes.NegativeFixNum:
			case TypePrefixes.PositiveFixNum:
				if (isNative) return (uint)reader.ValueSigned;
				return (double)reader.ValueSigned;
		 
			case TypePrefixes.Int8:
				if (isNative)  return (uint)(char)reader.ValueSigned;
				return (double)reader.ValueSigned;
			case TypePrefixes.Int16:
				if (isNative) return (uint)(short)reader.ValueSigned;
				return (double)reader.ValueSigned;
		 
			case TypePrefixes.Int32:
				if (isNative) return (uint)reader.ValueSigned;
				return (double)reader.ValueSigned;
			case TypePrefixes.Int64:
				if (isNative)  return (uint)reader.ValueSigned64;
				return (double)reader.ValueSigned64;
		 
			case TypePrefixes.UInt8:
				if (isNative) return (uint)(byte)reader.ValueUnsigned;
				return (double)reader.ValueUnsigned;
			case TypePrefixes.UInt16:
				if (isNative) return (uint)(ushort)reader.ValueUnsigned;
				return (double)reader.ValueUnsigned;
		 
			case TypePrefixes.UInt32:
				if (isNative) return reader.ValueUnsigned;
				return (double)reader.ValueUnsigned;
		 
			case TypePrefixes.UInt64:
				if (isNative)  return reader.ValueUnsigned64;
				return (double)reader.ValueUnsigned64;

			case TypePrefixes.True:
				return true;
		 
			case TypePrefixes.False:
				return false;
		 
			case TypePrefixes.Float:
				if (isNative)  return reader.ValueFloat;
				return (double)reader.ValueFloat;
			case TypePrefixes.Double:
				return reader.ValueDouble;
		 
			case TypePrefixes.Nil:
				return null;
		 
			case TypePrefixes.Raw16:
			case TypePrefixes.Raw32:
			case TypePrefixes.FixRaw:
				CheckLength (strm, reader.Length);
				if (isNative) return reader.ReadRawString ();
				byte[] rawbyte = new byte[reader.Length];
				reader.ReadValueRaw (rawbyte, 0, rawbyte.Length);
				// Values of three or more bytes that start with 0x78 0x9C come back as undecoded
				// byte[]. Compressed lists from JsonToTable therefore stay binary.
				if(rawbyte.Length > 2 && rawbyte[0] == 0x78 && rawbyte[1] == 0x9C)	//zlibOK
					return rawbyte;
				// Drops a trailing \0 terminator, as packed tables write; strings packed without one,
				// as Pack writes them (empty ones too), come back whole.
				return System.Text.Encoding.UTF8.GetString (rawbyte, 0, rawbyte.Length > 0 && rawbyte[rawbyte.Length - 1] == 0 ? rawbyte.Length - 1 : rawbyte.Length);
		 
			case TypePrefixes.Array16:
			case TypePrefixes.Array32:
			case TypePrefixes.FixArray:
				CheckLength (strm, reader.Length);
				object[] array = new object[reader.Length];
				for (int i = 0; i < array.Length; i++)
					array [i] = Unpack (reader, false, strm);
				return array;
		 
			case TypePrefixes.Map16:
			case TypePrefixes.Map32:
			case TypePrefixes.FixMap:
				CheckLength (strm, reader.Length);
				IDictionary<object,object> dict = new Dictionary<object, object> ((int)reader.Length);
				int length = (int)reader.Length;
				for (int i = 0; i < length; i++) {
					object key = Unpack (reader, true, strm); // decode: key should native type
					object val = Unpack (reader, false, strm);
					// Add throws on a repeated key. A Nil key throws too, because Dictionary
					// rejects null.
					dict.Add (key, val);
				}
				return dict;
			}
			throw new FormatException ();
		}
		#endregion

	}
}
