/*
 * Reads tactic records from "tactics.json" through TableAccessorCore, which the constructor points
 * at that file with the key "tactics". Each getter looks a record up by key and returns one field.
 * If the key is missing, the getter returns an empty string, 0 or false instead.
 */
using System.Collections;

public class BattleTacticsTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "tactics.json";

	public BattleTacticsTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset( tableFilename_g, "tactics" );
	}

	public string getName( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		// The field must hold a string; if the record lacks it, the Hashtable indexer gives null
		// and null is returned.
		return (string)table["name"];
	}

	public string getDesc( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["desc"];
	}

	public string getCategory( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["category"];
	}

	public string getType( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["type"];
	}

	public string getRariry( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["rarity"];
	}

	public int getActivateRatio( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return 0;
		}

		// The value must be stored as a digit string, e.g. "30" becomes 30; a missing or
		// non-numeric value throws.
		return int.Parse((string)table["activateRatio"]);
	}

	public string getTiming( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["timing"];
	}

	/// <summary>
	/// Results come back through the ref parameters and only the effect1 fields are read; the two
	/// values use ToString, so numbers are accepted as well as strings.
	/// </summary>
	public bool getEffectAction( string key, ref string action, ref string vA, ref string vB )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return false;
		}

		action = (string)table["effect1Action"];
		vA = table["effect1ValueA"].ToString();
		vB = table["effect1ValueB"].ToString();

		return true;
	}

	public string getEffect( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["effect"];
	}

	public string getSE( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["se"];
	}

	public string getImage( string key )
	{
		Hashtable table = get( key );
		if ( table == null ) {
			return string.Empty;
		}

		return (string)table["image"];
	}

}
