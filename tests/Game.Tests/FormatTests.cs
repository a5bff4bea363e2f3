/*
 * Checks the program's readers and writers by round-tripping values: tables packed by
 * JsonTablePacker are read back through ResponseUnpacker, through the packer's own Unpack, and
 * through ParameterTable. Other tests feed hand-built igbinary bytes to IgBinary.Unserializer,
 * decode JSON with MiniJSON and read it through HashAccessFuncs, and check line breaking in
 * MakeMiscComponent.InsertCrLf. The Zlib helper at the end builds the compressed inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using MsgPack;
using Xunit;

// The wire and table formats: MessagePack responses, packed tables, igbinary.
public class FormatTests
{
	[Fact]
	public void ServerResponseBecomesNestedHashtableOfDoubles()
	{
		// Mixes int, uint and float values, and puts a NUL inside a string, so the test shows
		// every number arriving as a double and the NUL kept.
		var response = new Hashtable { { "code", 0 }, { "name", "a\0b" }, { "list", new object[] { 7u, -2, 1.5f } } };
		var body = (Hashtable)ResponseUnpacker.Unpack(new JsonTablePacker().Pack(response));

		Assert.Equal(0.0, body["code"]);
		Assert.Equal("a\0b", body["name"]);
		// The response reader returns a list as a Hashtable keyed by index 0, 1, 2, not as an
		// array.
		var list = (Hashtable)body["list"];
		Assert.Equal(new object[] { 7.0, -2.0, 1.5 }, new[] { list[0], list[1], list[2] });
	}

	[Fact]
	public void PackedTableReadsBackThroughParameterTable()
	{
		// The keys are CRC32 values of the field names, yet the map below is read by plain name.
		// The trailing NUL in "Spear\0" is expected to be dropped on read.
		var record = new Dictionary<uint, object> { { CRC32.Compute("name"), "Spear\0" }, { CRC32.Compute("level"), 3 } };
		var unpacked = new JsonTablePacker().Unpack(new JsonTablePacker().Pack(record));

		var map = new ParameterTable.Map(unpacked);
		Assert.Equal("Spear", (string)map["name"]);
		Assert.Equal(3, (int)map["level"]);
		// A name with no entry reads as null rather than throwing.
		Assert.Null(map["missing"]);
		Assert.Equal(new[] { "a", "b" }, ParameterTable.Decompresser.getKeys(Zlib("[\"a\",\"b\"]")));
	}

	[Fact]
	public void PackedTableKeepsCompressedListsBinary()
	{
		byte[] zlib = Zlib("[]");
		// Zlib bytes stored under a key come back as the same byte array.
		var unpacked = (IDictionary<object, object>)new JsonTablePacker().Unpack(new JsonTablePacker().Pack(new Hashtable { { "k", zlib } }));
		Assert.Equal(zlib, unpacked["k"]);
	}

	[Fact]
	public void PackedTableKeepsJsonLists()
	{
		var record = new Dictionary<string, object> { { "range", new List<object> { 1L, -1L } }, { "gold", 30L } };
		var unpacked = (IDictionary<object, object>)new JsonTablePacker().Unpack(new JsonTablePacker().Pack(record));
		// Long values come back as doubles, and a list comes back as an object array.
		Assert.Equal(new object[] { 1.0, -1.0 }, unpacked["range"]);
		Assert.Equal(30.0, unpacked["gold"]);
	}

	[Fact]
	public void PackedTableKeepsJsonStrings()
	{
		var unpacked = (IDictionary<object, object>)new JsonTablePacker().Unpack(new JsonTablePacker().Pack(new Hashtable { { "a", "" }, { "b", "Spear" } }));
		// An empty string stays empty and does not become null.
		Assert.Equal("", unpacked["a"]);
		Assert.Equal("Spear", unpacked["b"]);
	}

	[Theory]
	[InlineData(new byte[] { 0x93, 0x01 })]                 // array of 3 with one element
	[InlineData(new byte[] { 0xda, 0x00, 0x64, 0x41 })]     // raw of 100 bytes with one
	[InlineData(new byte[] { })]                           // nothing at all
	public void TruncatedMessagePackIsRejected(byte[] bytes)
	{
		// Both readers must throw FormatException for a short body and for empty input.
		Assert.Throws<FormatException>(() => ResponseUnpacker.Unpack(bytes));
		Assert.Throws<FormatException>(() => new JsonTablePacker().Unpack(bytes));
	}

	[Fact]
	public void IgBinaryPayloadUnserializes()
	{
		// version 2, array8 of 3: "id" => 5, "name" => "abc", "ref" => string id 0 ("id")
		byte[] payload = { 0, 0, 0, 2, 0x14, 3, 0x11, 2, (byte)'i', (byte)'d', 0x06, 5,
			0x11, 4, (byte)'n', (byte)'a', (byte)'m', (byte)'e', 0x11, 3, (byte)'a', (byte)'b', (byte)'c',
			0x11, 3, (byte)'r', (byte)'e', (byte)'f', 0x0e, 0 };
		Hashtable table = new IgBinary.Unserializer().unserialize(payload);

		Assert.Equal(5.0, table["id"]);
		Assert.Equal("abc", table["name"]);
		Assert.Equal("id", table["ref"]);
	}

	[Fact]
	public void BadIgBinaryIsRejected()
	{
		// Assert.Throws needs the exact type Exception, so a subclass would fail the test.
		var bad = Assert.Throws<Exception>(() => new IgBinary.Unserializer().unserialize(new byte[] { 0, 0, 0, 2, 0xff }));
		Assert.Contains("unsupported type", bad.Message);
		// The length byte declares 10 characters, but only one follows.
		var cut = Assert.Throws<Exception>(() => new IgBinary.Unserializer().unserialize(new byte[] { 0, 0, 0, 2, 0x11, 10, (byte)'x' }));
		Assert.Contains("invalid length", cut.Message);
	}

	[Fact]
	public void AnswerReadsKeepLargeIntegersAndNullEntries()
	{
		var answer = (Hashtable)MiniJSON.JsonDecode("{\"id\":123456789,\"counts\":{\"a\":null,\"b\":7}}");

		// 123456789 must survive as an int even though the JSON number may be parsed as a wider
		// type.
		Assert.Equal(123456789, HashAccessFuncs.getInt(answer, "id"));
		var counts = HashAccessFuncs.getIntDict(answer, "counts");
		// A null entry in the dictionary reads as 0.
		Assert.Equal(0, counts["a"]);
		Assert.Equal(7, counts["b"]);
	}

	[Fact]
	public void LineBreakKeepsTheCharacterAfterAPulledInMark()
	{
		// 9 units hold 4 characters; the mark that may not begin a line stays on the first, and the
		// line after it starts with the next character.
		Assert.Equal("ああああ。" + Environment.NewLine + "あいう", MakeMiscComponent.InsertCrLf("ああああ。あいう", 9));
	}

	static byte[] Zlib(string text)
	{
		var ms = new MemoryStream();
		// leaveOpen is true, so the memory stream is still readable. Disposing the zlib stream
		// flushes the final block before ToArray.
		using (var z = new ZlibStream(ms, CompressionMode.Compress, true))
			z.Write(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
		return ms.ToArray();
	}
}
