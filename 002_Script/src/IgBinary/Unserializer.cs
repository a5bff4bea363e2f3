/*
 * Decodes a big-endian tagged binary stream into nested Hashtables. unserialize resets the cursor
 * and both lookup lists, reads a 4-byte header into version_ and then calls readzval. readzval
 * reads one type byte and recurses through readArray, whose keys are integers or strings and whose
 * values are any tagged value. Every integer value comes back as a double and strings are decoded
 * as UTF-8. Strings and arrays are recorded in stringList and objectReferences_ in read order, so
 * later id and ref tags can point back to them by index. Calls on one instance must not overlap,
 * because they share these fields.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace IgBinary
{
class Unserializer
{
    #region BinaryDataDefinition
    /// <summary>
    /// One tag byte begins every value and every array key. readzval and readArray throw for any
    /// tag they have no case for, which includes the object_ser, objref and plain ref tags here.
    /// </summary>
    private const byte IgBinaryValueType_null = 0x00;
    private const byte IgBinaryValueType_ref8 = 0x01;
    private const byte IgBinaryValueType_ref16 = 0x02;
    private const byte IgBinaryValueType_ref32 = 0x03;
    private const byte IgBinaryValueType_bool_false = 0x04;
    private const byte IgBinaryValueType_bool_true = 0x05;
    private const byte IgBinaryValueType_long8p = 0x06;
    private const byte IgBinaryValueType_long8n = 0x07;
    private const byte IgBinaryValueType_long16p = 0x08;
    private const byte IgBinaryValueType_long16n = 0x09;
    private const byte IgBinaryValueType_long32p = 0x0a;
    private const byte IgBinaryValueType_long32n = 0x0b;
    private const byte IgBinaryValueType_double = 0x0c;
    private const byte IgBinaryValueType_string_empty = 0x0d;
    private const byte IgBinaryValueType_string_id8 = 0x0e;
    private const byte IgBinaryValueType_string_id16 = 0x0f;
    private const byte IgBinaryValueType_string_id32 = 0x10;
    private const byte IgBinaryValueType_string8 = 0x11;
    private const byte IgBinaryValueType_string16 = 0x12;
    private const byte IgBinaryValueType_string32 = 0x13;
    private const byte IgBinaryValueType_array8 = 0x14;
    private const byte IgBinaryValueType_array16 = 0x15;
    private const byte IgBinaryValueType_array32 = 0x16;
    private const byte IgBinaryValueType_object8 = 0x17;
    private const byte IgBinaryValueType_object16 = 0x18;
    private const byte IgBinaryValueType_object32 = 0x19;
    private const byte IgBinaryValueType_object_id8 = 0x1a;
    private const byte IgBinaryValueType_object_id16 = 0x1b;
    private const byte IgBinaryValueType_object_id32 = 0x1c;
    private const byte IgBinaryValueType_object_ser8 = 0x1d;
    private const byte IgBinaryValueType_object_ser16 = 0x1e;
    private const byte IgBinaryValueType_object_ser32 = 0x1f;
    private const byte IgBinaryValueType_long64p = 0x20;
    private const byte IgBinaryValueType_long64n = 0x21;
    private const byte IgBinaryValueType_objref8 = 0x22;
    private const byte IgBinaryValueType_objref16 = 0x23;
    private const byte IgBinaryValueType_objref32 = 0x24;
    private const byte IgBinaryValueType_ref = 0x25;
    #endregion
    
    private byte[] bytes;
    /// <summary>
    /// Read cursor into bytes; every read helper advances it past the bytes it consumed.
    /// </summary>
    private int offset;
    private uint version_;
    
    /// <summary>
    /// Every string read by readString is appended here in stream order, including array keys and
    /// skipped class names, so the first string read is id 0. The string_id tags index this list.
    /// </summary>
    List<string> stringList = new List<string>(64);
    /// <summary>
    /// Each array is appended when readArray starts it, before its entries, so the root array is 0
    /// and its first nested array is 1. The ref tags return these same instances.
    /// </summary>
    List<object> objectReferences_ = new List<object>();
    
    /// <summary>
    /// Scratch space for byte-reversing 8-byte values on little-endian hosts.
    /// </summary>
    byte[] swapBuffer = new byte[8];
    
    public Unserializer() {}
    
    /// <summary>
    /// Every zero-length array decodes to this single static instance, shared across all
    /// Unserializer objects and calls, so callers must not add entries to it.
    /// </summary>
    static Hashtable emptyTable = new Hashtable();
    
    /// <summary>
    /// There is no bounds check here; reading past the end throws IndexOutOfRangeException from the
    /// array access.
    /// </summary>
    private byte readByte()
    {
        return bytes[offset++];
    }

    /// <summary>
    /// Rejects negative counts, which arise when a 32-bit length field has its top bit set. It also
    /// rejects counts larger than the bytes left: with 10 bytes and offset 4, a count of 7 throws.
    /// </summary>
    private void ensureAvailable(long count)
    {
        if (count < 0 || count > (long)bytes.Length - offset)
        {
            throw new Exception("invalid length:" + count.ToString());
        }
    }
    
    /// <summary>
    /// Fields are big-endian. On a little-endian host the bytes are assembled by hand, high byte
    /// first, so 01 02 gives 258; on a big-endian host BitConverter already reads them in that
    /// order.
    /// </summary>
    private short readInt16()
    {
        short ret = 0;
        if(BitConverter.IsLittleEndian)
        {
            ret |= (short)((bytes[offset++]) << 8);
            ret |= (short)(bytes[offset++]);
        }
        else
        {
            ret = BitConverter.ToInt16(bytes, offset);
            offset += 2;
        }
        return ret;
    }

    /// <summary>
    /// Same as readInt16 but unsigned, so FF FF gives 65535 instead of -1.
    /// </summary>
    private ushort readUInt16()
    {
        ushort ret = 0;
        if (BitConverter.IsLittleEndian)
        {
            ret |= (ushort)((bytes[offset++]) << 8);
            ret |= (ushort)(bytes[offset++]);
        }
        else
        {
            ret = BitConverter.ToUInt16(bytes, offset);
            offset += 2;
        }
        return ret;
    }

    private uint readUInt32()
    {
        uint ret = 0;
        if(BitConverter.IsLittleEndian)
        {
            ret |= (uint)((bytes[offset++]) << 24);
            ret |= (uint)((bytes[offset++]) << 16);
            ret |= (uint)((bytes[offset++]) << 8);
            ret |= (uint)(bytes[offset++]);
        }
        else
        {
            ret = BitConverter.ToUInt32(bytes, offset);
            offset += 4;
        }
        return ret;
    }
    
    /// <summary>
    /// Signed, so FF FF FF FF gives -1. string32 and array32 lengths above int.MaxValue therefore
    /// come out negative, and ensureAvailable rejects them.
    /// </summary>
    private int readInt32()
    {
        int ret = 0;
        if(BitConverter.IsLittleEndian)
        {
            ret |= (int)((bytes[offset++]) << 24);
            ret |= (int)((bytes[offset++]) << 16);
            ret |= (int)((bytes[offset++]) << 8);
            ret |= (int)(bytes[offset++]);
        }
        else
        {
            ret = BitConverter.ToInt32(bytes, offset);
            offset += 4;
        }
        return ret;
    }
    
    /// <summary>
    /// Checks the length against the bytes left, decodes UTF-8, then records the string in
    /// stringList so later id tags can refer to it.
    /// </summary>
    private string readString(int len)
    {
        ensureAvailable(len);
        string ret = System.Text.Encoding.UTF8.GetString(bytes, offset, len);
        offset += len;
        stringList.Add(ret);
        return ret;
    }

    /// <summary>
    /// On little-endian hosts the eight big-endian bytes are reversed into swapBuffer before
    /// BitConverter reads them: 3F F0 00 00 00 00 00 00 gives 1.0.
    /// </summary>
    private double readDouble()
    {
        double ret = 0.0;
        if(BitConverter.IsLittleEndian)
        {
            swapBuffer[7] = bytes[offset++];
            swapBuffer[6] = bytes[offset++];
            swapBuffer[5] = bytes[offset++];
            swapBuffer[4] = bytes[offset++];
            swapBuffer[3] = bytes[offset++];
            swapBuffer[2] = bytes[offset++];
            swapBuffer[1] = bytes[offset++];
            swapBuffer[0] = bytes[offset++];
            ret = BitConverter.ToDouble(swapBuffer, 0);
        }
        else
        {
            ret = BitConverter.ToDouble(bytes, offset);
            offset += 8;
        }
        return ret;
    }

    private long readInt64()
    {
        long ret = 0;
        if (BitConverter.IsLittleEndian)
        {
            swapBuffer[7] = bytes[offset++];
            swapBuffer[6] = bytes[offset++];
            swapBuffer[5] = bytes[offset++];
            swapBuffer[4] = bytes[offset++];
            swapBuffer[3] = bytes[offset++];
            swapBuffer[2] = bytes[offset++];
            swapBuffer[1] = bytes[offset++];
            swapBuffer[0] = bytes[offset++];
            ret = BitConverter.ToInt64(swapBuffer, 0);
        }
        else
        {
            ret = BitConverter.ToInt64(bytes, offset);
            offset += 8;
        }
        return ret;
    }

    /// <summary>
    /// Unsigned 64-bit big-endian read, used by the 64-bit key and value tags.
    /// </summary>
    private ulong readUInt64()
    {
        ulong ret = 0;
        if (BitConverter.IsLittleEndian)
        {
            swapBuffer[7] = bytes[offset++];
            swapBuffer[6] = bytes[offset++];
            swapBuffer[5] = bytes[offset++];
            swapBuffer[4] = bytes[offset++];
            swapBuffer[3] = bytes[offset++];
            swapBuffer[2] = bytes[offset++];
            swapBuffer[1] = bytes[offset++];
            swapBuffer[0] = bytes[offset++];
            ret = BitConverter.ToUInt64(swapBuffer, 0);
        }
        else
        {
            ret = BitConverter.ToUInt64(bytes, offset);
            offset += 8;
        }
        return ret;
    }

    /// <summary>
    /// Builds one Hashtable of length entries, each read as a key tag and key followed by a value
    /// from readzval. A repeated key overwrites the earlier value.
    /// </summary>
    private Hashtable readArray(int length)
    {
        if(length == 0)
        {
            objectReferences_.Add(emptyTable);
            return emptyTable;
        }
        // every entry holds at least one byte for its key and one for its value
        ensureAvailable((long)length * 2);
        Hashtable ret = new Hashtable(length);
        // Registered before the entries are read, so nested arrays get ids after their parent's.
        objectReferences_.Add(ret);

        object key = null;

        for (int i = 0; i < length; ++i)
        {
            byte keyType = readByte();
            switch(keyType)
            {
                // Negative tags carry the magnitude, which is then negated: tag 07 with byte 05
                // gives key -5.
                case IgBinaryValueType_long8n:
                    key = readByte() * -1;
                    break;
                case IgBinaryValueType_long8p:
                    key = (int)readByte();
                    break;
                case IgBinaryValueType_long16n:
                    key = (int)readUInt16() * -1;
                    break;
                case IgBinaryValueType_long16p:
                    key = (int)readUInt16();
                    break;
                case IgBinaryValueType_long32n:
                    key = (int)readUInt32() * -1;
                    break;
                case IgBinaryValueType_long32p:
                    // Keys keep the CLR type of their branch: int for the 8-bit, 16-bit and
                    // negative 32-bit tags, uint here, ulong and long for the 64-bit tags, and
                    // string otherwise. Hashtable compares boxed keys by type and value, so
                    // looking up int 1 does not find a uint 1 key.
                    key = readUInt32();
                    break;
                case IgBinaryValueType_long64p:
                    key = readUInt64();
                    break;
                case IgBinaryValueType_long64n:
                    key = (long)readUInt64() * -1;
                    break;
                case IgBinaryValueType_string8:
                    key = readString(readByte());
                    break;
                case IgBinaryValueType_string16:
                    key = readString(readUInt16());
                    break;
                case IgBinaryValueType_string32:
                    key = readString(readInt32());
                    break;
                case IgBinaryValueType_string_empty:
                    key = "";
                    break;
                // Id keys reuse a string already in stringList; an id that has not been read yet
                // throws ArgumentOutOfRangeException.
                case IgBinaryValueType_string_id8:
                    key = stringList[(int)readByte()];
                    break;
                case IgBinaryValueType_string_id16:
                    key = stringList[readUInt16()];
                    break;
                case IgBinaryValueType_string_id32:
                    key = stringList[readInt32()];
                    break;
                default:
                    throw new Exception("unsupported keyType:" + keyType.ToString());                    
            }
            // The value is read after the key, so any strings inside it get higher ids than the
            // key.
            object val = readzval();
            ret[key] = val;
        }
        return ret;
    }
    
    /// <summary>
    /// Reads one type byte and returns the decoded value. Integer tags become doubles, so 06 2A
    /// gives 42.0, and arrays become Hashtables.
    /// </summary>
    private object readzval()
    {
        byte type = readByte();
        switch(type)
        {
            case IgBinaryValueType_null:
                return null;
            case IgBinaryValueType_bool_true:
                return true;
            case IgBinaryValueType_bool_false:
                return false;
            case IgBinaryValueType_double:
                return readDouble();
            case IgBinaryValueType_long8p:
                return (double)readByte();
            // Negative integer tags store the magnitude, which is negated: 07 05 gives -5.0.
            case IgBinaryValueType_long8n:
                return readByte() * -1.0;
            case IgBinaryValueType_long16p:
                return (double)readUInt16();
            case IgBinaryValueType_long16n:
                return readUInt16() * -1.0;
            case IgBinaryValueType_long32p:
                return (double)readUInt32();
            case IgBinaryValueType_long32n:
                return readUInt32() * -1.0;
            case IgBinaryValueType_long64p:
                return (double)readUInt64();
            case IgBinaryValueType_long64n:
                return readUInt64() * -1.0;
            case IgBinaryValueType_array8:
                return readArray(readByte());
            case IgBinaryValueType_array16:
                return readArray(readUInt16());
            case IgBinaryValueType_array32:
                return readArray(readInt32());
            case IgBinaryValueType_string8:
                return readString(readByte());
            case IgBinaryValueType_string16:
                return readString(readUInt16());
            case IgBinaryValueType_string32:
                return readString(readInt32());
            case IgBinaryValueType_string_empty:
                return string.Empty;
            case IgBinaryValueType_string_id8:
                return stringList[(int)readByte()];
            case IgBinaryValueType_string_id16:
                return stringList[(int)readUInt16()];
            case IgBinaryValueType_string_id32:
                return stringList[(int)readUInt32()];
            // The object tags read a class name, which still takes a string id, discard it and
            // return the value that follows. The id forms skip a class-name id instead.
            case IgBinaryValueType_object8:
                readString(readByte());
                return readzval();
            case IgBinaryValueType_object16:
                readString(readUInt16());
                return readzval();
            case IgBinaryValueType_object32:
                readString(readInt32());
                return readzval();
            case IgBinaryValueType_object_id8:
                readByte();
                return readzval();
            case IgBinaryValueType_object_id16:
                readUInt16();
                return readzval();
            case IgBinaryValueType_object_id32:
                readUInt32();
                return readzval();
            // Returns the instance registered earlier, so one Hashtable can appear at several
            // places in the result. An index beyond the arrays read so far throws.
            case IgBinaryValueType_ref8:
                return objectReferences_[(int)readByte()];
            case IgBinaryValueType_ref16:
                return objectReferences_[(int)readUInt16()];
            case IgBinaryValueType_ref32:
                return objectReferences_[(int)readUInt32()];
            default:
                throw new Exception("unsupported type:" + type.ToString());
        }        
    }
    
    /// <summary>
    /// Clears the cursor and both lists first, so ids from an earlier call cannot resolve. The root
    /// must decode to a Hashtable or to null; any other root type throws InvalidCastException on
    /// the cast.
    /// </summary>
    public Hashtable unserialize(byte[] inBytes)
    {
        bytes = inBytes;
        offset = 0;
        stringList.Clear();
        objectReferences_.Clear();
        
        // The 4-byte header is read before the root value.
        version_ = readUInt32();
        return (Hashtable)readzval();
    }
}
}
