using System.IO.Hashing;
using System.Text;

/// <summary>
/// CRC-32 of a text's UTF-8 bytes: the keys of the packed tables and the names of cached assets.
/// </summary>
public static class CRC32
{
	public static uint Compute( string text )
	{
		return Crc32.HashToUInt32( Encoding.UTF8.GetBytes( text ) );
	}
}
