// Stand-in for the MsgPack plug-in's MsgPackWriter: each value is encoded by the MessagePack
// package's MessagePackWriter in the old spec (strings and bytes as raw) and written to the stream.
using System;
using System.Buffers;
using System.IO;
using MessagePack;

namespace MsgPack
{
	public class MsgPackWriter
	{
		Stream strm;

		public MsgPackWriter (Stream strm)
		{
			this.strm = strm;
		}

		delegate void Encode (ref MessagePackWriter w);

		void Emit (Encode encode)
		{
			ArrayBufferWriter<byte> buf = new ArrayBufferWriter<byte> ();
			MessagePackWriter w = new MessagePackWriter (buf) { OldSpec = true };
			encode (ref w);
			w.Flush ();
			strm.Write (buf.WrittenSpan);
		}

		public void WriteNil () { Emit ((ref MessagePackWriter w) => w.WriteNil ()); }
		public void Write (bool x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (byte x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (sbyte x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (short x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (ushort x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (int x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (uint x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (long x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (ulong x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (float x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (double x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (string x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void Write (byte[] x) { Emit ((ref MessagePackWriter w) => w.Write (x)); }
		public void WriteMapHeader (int count) { Emit ((ref MessagePackWriter w) => w.WriteMapHeader (count)); }
		public void WriteArrayHeader (int count) { Emit ((ref MessagePackWriter w) => w.WriteArrayHeader (count)); }
	}
}
