// Stand-in for the MsgPack plug-in's MsgPackReader: reads one value header at a time from a
// stream, the decoding done by the MessagePack package's MessagePackReader. A seekable stream's
// Position follows what has been read, so callers can bound declared lengths by what is left.
using System;
using System.IO;
using MessagePack;

namespace MsgPack
{
	public class MsgPackReader
	{
		Stream strm;
		long origin;
		byte[] data;
		int pos;

		public MsgPackReader (Stream strm)
		{
			this.strm = strm;
		}

		public TypePrefixes Type { get; private set; }
		public int ValueSigned { get; private set; }
		public long ValueSigned64 { get; private set; }
		public uint ValueUnsigned { get; private set; }
		public ulong ValueUnsigned64 { get; private set; }
		public float ValueFloat { get; private set; }
		public double ValueDouble { get; private set; }
		public uint Length { get; private set; }

		void Load ()
		{
			if (data != null)
				return;
			origin = strm.CanSeek ? strm.Position : 0;
			MemoryStream ms = new MemoryStream ();
			strm.CopyTo (ms);
			data = ms.ToArray ();
			Advance (0);
		}

		void Advance (int to)
		{
			pos = to;
			if (strm.CanSeek)
				strm.Position = origin + pos;
		}

		static TypePrefixes TypeOf (byte code)
		{
			if (code <= MessagePackCode.MaxFixInt) return TypePrefixes.PositiveFixNum;
			if (code >= MessagePackCode.MinNegativeFixInt) return TypePrefixes.NegativeFixNum;
			if (code <= MessagePackCode.MaxFixMap) return TypePrefixes.FixMap;
			if (code <= MessagePackCode.MaxFixArray) return TypePrefixes.FixArray;
			if (code <= MessagePackCode.MaxFixStr) return TypePrefixes.FixRaw;
			return (TypePrefixes)code;
		}

		/// <summary>Reads the next value's header (and a scalar's value); false at the end or on bytes that are cut short.</summary>
		public bool Read ()
		{
			Load ();
			if (pos >= data.Length)
				return false;
			Type = TypeOf (data [pos]);
			MessagePackReader r = new MessagePackReader (new ReadOnlyMemory<byte> (data, pos, data.Length - pos));
			try {
				switch (Type) {
				case TypePrefixes.PositiveFixNum:
				case TypePrefixes.NegativeFixNum:
				case TypePrefixes.Int8:
				case TypePrefixes.Int16:
				case TypePrefixes.Int32:
				case TypePrefixes.Int64:
					ValueSigned64 = r.ReadInt64 ();
					ValueSigned = (int)ValueSigned64;
					break;
				case TypePrefixes.UInt8:
				case TypePrefixes.UInt16:
				case TypePrefixes.UInt32:
				case TypePrefixes.UInt64:
					ValueUnsigned64 = r.ReadUInt64 ();
					ValueUnsigned = (uint)ValueUnsigned64;
					break;
				case TypePrefixes.Nil:
					r.ReadNil ();
					break;
				case TypePrefixes.True:
				case TypePrefixes.False:
					r.ReadBoolean ();
					break;
				case TypePrefixes.Float:
					ValueFloat = r.ReadSingle ();
					break;
				case TypePrefixes.Double:
					ValueDouble = r.ReadDouble ();
					break;
				case TypePrefixes.FixRaw:
				case TypePrefixes.Raw16:
				case TypePrefixes.Raw32:
					Length = (uint)r.ReadStringSequence ().Value.Length;
					Advance (pos + (int)r.Consumed - (int)Length);
					return true;
				case TypePrefixes.FixArray:
				case TypePrefixes.Array16:
				case TypePrefixes.Array32:
					int count;
					if (!r.TryReadArrayHeader (out count))
						return false;
					Length = (uint)count;
					break;
				case TypePrefixes.FixMap:
				case TypePrefixes.Map16:
				case TypePrefixes.Map32:
					int entries;
					if (!r.TryReadMapHeader (out entries))
						return false;
					Length = (uint)entries;
					break;
				default:
					r.Skip ();
					break;
				}
			} catch (Exception e) {
				if (e is EndOfStreamException || e is MessagePackSerializationException)
					return false;
				throw;
			}
			Advance (pos + (int)r.Consumed);
			return true;
		}

		/// <summary>Copies the bytes of the raw value whose header Read took.</summary>
		public int ReadValueRaw (byte[] buf, int offset, int count)
		{
			if (count > data.Length - pos)
				throw new FormatException ();
			Buffer.BlockCopy (data, pos, buf, offset, count);
			Advance (pos + count);
			return count;
		}

		/// <summary>The raw value whose header Read took, decoded as UTF-8.</summary>
		public string ReadRawString ()
		{
			byte[] raw = new byte[Length];
			ReadValueRaw (raw, 0, raw.Length);
			return System.Text.Encoding.UTF8.GetString (raw);
		}
	}
}
