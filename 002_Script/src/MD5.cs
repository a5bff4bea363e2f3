using System.Text;

/// <summary>
/// MD5 of a text as 32 lowercase hex digits: the file names of downloaded assets and the net
/// cafe tool's key.
/// </summary>
public static class MD5
{
	/// <summary>
	/// MD5 of the text's ASCII bytes (asset base names).
	/// </summary>
	public static string Compute( string text )
	{
		return toHex( Encoding.ASCII.GetBytes( text ) );
	}

	public static string ComputeUTF8( string text )
	{
		return toHex( Encoding.UTF8.GetBytes( text ) );
	}

	private static string toHex( byte[] bytes )
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData( bytes );
		StringBuilder hex = new StringBuilder( hash.Length * 2 );
		foreach ( byte b in hash )
		{
			hex.Append( b.ToString( "x2" ) );
		}
		return hex.ToString();
	}
}
