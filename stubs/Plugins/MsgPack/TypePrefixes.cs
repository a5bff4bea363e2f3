// Stand-in for the MsgPack plug-in's TypePrefixes: the format's type codes, taken from the
// MessagePack package (old spec: strings and bytes are one "raw" family).
using MessagePack;

namespace MsgPack
{
	public enum TypePrefixes : byte
	{
		PositiveFixNum = MessagePackCode.MinFixInt,
		NegativeFixNum = MessagePackCode.MinNegativeFixInt,
		Nil = MessagePackCode.Nil,
		False = MessagePackCode.False,
		True = MessagePackCode.True,
		Float = MessagePackCode.Float32,
		Double = MessagePackCode.Float64,
		UInt8 = MessagePackCode.UInt8,
		UInt16 = MessagePackCode.UInt16,
		UInt32 = MessagePackCode.UInt32,
		UInt64 = MessagePackCode.UInt64,
		Int8 = MessagePackCode.Int8,
		Int16 = MessagePackCode.Int16,
		Int32 = MessagePackCode.Int32,
		Int64 = MessagePackCode.Int64,
		Raw16 = MessagePackCode.Str16,
		Raw32 = MessagePackCode.Str32,
		Array16 = MessagePackCode.Array16,
		Array32 = MessagePackCode.Array32,
		Map16 = MessagePackCode.Map16,
		Map32 = MessagePackCode.Map32,
		FixRaw = MessagePackCode.MinFixStr,
		FixArray = MessagePackCode.MinFixArray,
		FixMap = MessagePackCode.MinFixMap,
	}
}
