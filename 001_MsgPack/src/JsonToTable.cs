/*
 * Flattens a three-level dictionary (table name, record key, field name) into a table keyed by
 * CRC32 hashes of the names. convert gathers two zlib-compressed JSON name lists with their
 * compressed byte lengths: record keys from getKeyList and field names from getIdList. It then
 * adds the first table's records, converted by convertTable and convertParam, with field values
 * passed through unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ionic.Zlib;

public class JsonToTable
{
	public JsonToTable ()
	{
	}

	public static object convert( Dictionary<string, object> top )
	{
		Dictionary<uint, object> retDic = new Dictionary<uint, object>();
		int bufferSize = 0;

		// The one bufferSize variable is reused: each size Add reads it right after the call that
		// set it, so the sizes match their lists only in this order.
		retDic.Add( CRC32.Compute( "keys" ), getKeyList( top, out bufferSize) );
		retDic.Add( CRC32.Compute( "keysBufferSize" ), bufferSize );
		retDic.Add( CRC32.Compute( "ids" ), getIdList( top, out bufferSize) );
		retDic.Add( CRC32.Compute( "idsBufferSize" ), bufferSize );

		KeyValuePair<string, object> topTable = getTopTable( top );
		retDic.Add( CRC32.Compute( topTable.Key ), convertTable( top ) );

		return retDic;
	}

	/// <summary>
	/// Returns the first entry the dictionary enumerates, or an empty-string key with a null value
	/// when it has none.
	/// </summary>
	private static KeyValuePair<string, object> getTopTable( Dictionary<string, object> top )
	{
		foreach( var table in top ) {
			return table;
		}
		return new KeyValuePair<string, object>(string.Empty, null);
	}

	private static Dictionary<uint, object> convertParam (Dictionary<string, object> top)
	{
		Dictionary<uint, object> retDic = new Dictionary<uint, object>();

		foreach (var field in top) {
			// Two field names with the same CRC32 make Add throw an ArgumentException.
			retDic.Add( CRC32.Compute( field.Key ), field.Value );
		}

		return retDic;
	}

	private static object convertTable( Dictionary<string, object> top )
	{
		Dictionary<uint, object> retDic = new Dictionary<uint, object>();
		Dictionary<string, object> subTop = getTopTable( top ).Value as Dictionary<string, object>;

		foreach( var record in subTop ) {
			retDic.Add( CRC32.Compute( record.Key ), convertParam( record.Value as Dictionary<string, object> ) );
		}

		return retDic;
	}

	/*
	 * convert key list to zlibBuffer( MemoryStream )
	 */
	private static byte[] getKeyList( Dictionary<string, object> top, out int bufferSize)
	{
		bufferSize = 0;
		string raw = "[";
		string punctuation = string.Empty;
		foreach( var table in top ) {
			Dictionary<string, object> subDic = table.Value as Dictionary<string, object>;
			foreach( var record in subDic ) {
				raw += punctuation + "\"" + record.Key + "\"";
				punctuation = ",";
			}
		}
		raw += "]";
		// A \0 is appended after the closing bracket and compressed along with the text, so the
		// inflated buffer ends with a terminator.
		byte[] bytes = Encoding.UTF8.GetBytes( raw + "\0" );
		MemoryStream mStreamOut = new MemoryStream();
		// Passing true leaves mStreamOut open; disposing the ZlibStream flushes the last
		// compressed block, so Length and ToArray are read only after the using block ends.
		using (ZlibStream z = new ZlibStream(mStreamOut, CompressionMode.Compress, true )) {
			z.Write( bytes, 0, bytes.Length );
		}
		bufferSize = (int)mStreamOut.Length;
		return mStreamOut.ToArray();
	}

	/*
	 * convert id list to zlibBuffer( MemoryStream )
	 */
	private static byte[] getIdList( Dictionary<string, object> top, out int bufferSize)
	{
		bufferSize = 0;
		Dictionary<string, object> subDic = null;
		// Each table overwrites subDic, so the ids come from the first record of the last table
		// enumerated.
		foreach( var table in top ) {
			Dictionary<string,object> subTop = table.Value as Dictionary<string, object>;
			foreach (var record in subTop) {
				subDic = record.Value as Dictionary<string, object>;
				break;
			}
		}

		string raw = "[";
		string punctuation = string.Empty;
		foreach( var field in subDic ) {
			raw += punctuation + "\"" + field.Key + "\"";
			punctuation = ",";
		}
		raw += "]";
		byte[] bytes = Encoding.UTF8.GetBytes( raw + "\0" );
		MemoryStream mStreamOut = new MemoryStream();
		using (ZlibStream z = new ZlibStream(mStreamOut, CompressionMode.Compress, true )) {
			z.Write( bytes, 0, bytes.Length );
		}
		bufferSize = (int)mStreamOut.Length;
		return mStreamOut.ToArray();
	}
}
