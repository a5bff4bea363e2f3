/*
 * Collects bytes written one at a time into an in-memory stream and returns them as one array.
 * Dispose, or the finalizer, closes both the stream and its writer.
 */
using System;
using System.IO;

public class ByteArray:IDisposable
{	
	MemoryStream stream;
	BinaryWriter writer;
	
	public ByteArray()
	{
		stream = new MemoryStream();
		writer = new BinaryWriter(stream);
	}
	
	public void writeByte(byte value)
	{
		writer.Write(value);
	}
	
	public byte[] GetAllBytes()
	{
		byte[] data = new byte[stream.Length];
		// Rewinds first, because after writing the position sits at the end and Read would copy
		// nothing.
		stream.Position = 0;
		stream.Read(data, 0, data.Length);
		
		return data;
	}
	
	public void Dispose()
	{
		if(null!=stream)
		{
			stream.Close();
			stream= null;
		}
		
		if(null!=writer)
		{
			writer.Close();
			writer = null;
		}
	}
	
	 ~ByteArray()
     {
        Dispose();
     }	
	
}
