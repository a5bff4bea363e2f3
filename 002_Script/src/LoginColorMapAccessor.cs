using System.Collections;

/// <summary>
/// Colour map of the login Japan map: each record is keyed by the RGB colour of one map area and
/// holds that area's country key, name and number.
/// </summary>
public class LoginColorMapAccessor : TableAccessorCore
{
	private const string tableFilename_g = "login_colormap.json";

	public LoginColorMapAccessor()
	{
		reset( tableFilename_g, "login_colormap" );
	}

	/// <summary>
	/// The record key of a colour, e.g. 255,0,16 gives "ff0010"; a colour with no record gives an
	/// empty string.
	/// </summary>
	public string createKey( int r, int g, int b )
	{
		string key = string.Format( "{0:x2}{1:x2}{2:x2}", r, g, b );
		if( get( key ) == null ) {
			return string.Empty;
		}
		return key;
	}

	/// <summary>
	/// The country key of the area.
	/// </summary>
	public string getKey( string key )
	{
		Hashtable data = get( key );
		if( data == null ) {
			return string.Empty;
		}
		return (string)data["key"];
	}

	public string getName( string key )
	{
		Hashtable data = get( key );
		if( data == null ) {
			return string.Empty;
		}
		return (string)data["name"];
	}

	/// <summary>
	/// The area number; 0 for a colour with no record.
	/// </summary>
	public int getNumber( string key )
	{
		Hashtable data = get( key );
		if( data == null ) {
			return 0;
		}
		return int.Parse( data["number"].ToString() );
	}
}
