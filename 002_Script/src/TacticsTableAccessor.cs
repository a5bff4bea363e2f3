using System.Collections;

/// <summary>
/// Reads tactics.json for the tactics cards: names, images, rarity and the typed category,
/// timing and target. A key with no row gives an empty or default value.
/// </summary>
public class TacticsTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "tactics.json";

	public enum CategoryType
	{
		none,
		attack,
		defence,
		politic,
		situation,
		etc,
	}

	public enum Timing
	{
		battle,
		round,
	}

	public enum Target
	{
		none,
		enemy,
		enemy_team,
		team,
		self,
		all,
		selfAndRival,
	}

	public static TacticsTableAccessor Instance
	{
		get { return Singleton<TacticsTableAccessor>.Instance; }
	}

	public TacticsTableAccessor()
	{
		reset( tableFilename_g, "tactics" );
	}

	private string getText( string key, string field )
	{
		Hashtable table = get( key );
		// A missing key or field gives an empty string, never null.
		if ( table == null || table[field] == null ) {
			return string.Empty;
		}
		return table[field].ToString();
	}

	private int getNumber( string key, string field, int defaultValue )
	{
		Hashtable table = get( key );
		if ( table == null || table[field] == null ) {
			return defaultValue;
		}
		// Numbers may be stored as numbers or numeric strings. The fraction is truncated: 3.7
		// gives 3.
		return (int)System.Convert.ToDouble( table[field] );
	}

	/// <summary>
	/// The table may hold the enum's name or its number; anything else gives defaultValue.
	/// </summary>
	private T getEnum<T>( string key, string field, T defaultValue ) where T : struct
	{
		T value;
		// Matching ignores case. An empty text fails and gives defaultValue. A numeric text is
		// accepted even when no member has that number.
		if ( System.Enum.TryParse<T>( getText( key, field ), true, out value ) ) {
			return value;
		}
		return defaultValue;
	}

	public string getName( string key )
	{
		return getText( key, "name" );
	}

	public string getDesc( string key )
	{
		return getText( key, "desc" );
	}

	public string getImage( string key )
	{
		return getText( key, "image" );
	}

	public string getCBTImages( string key )
	{
		return getText( key, "cbtImages" );
	}

	public string getRarity( string key )
	{
		return getText( key, "rarity" );
	}

	public CategoryType getCategory( string key )
	{
		return getEnum( key, "category", CategoryType.none );
	}

	public Timing getTiming( string key )
	{
		return getEnum( key, "timing", Timing.battle );
	}

	public Target getTarget( string key )
	{
		return getEnum( key, "target", Target.none );
	}

	public string getEffectCategory( string key )
	{
		string category = getText( key, "effectCategory" );
		// An empty or missing effect category reads as "1".
		return category.Length == 0 ? "1" : category;
	}

	public int getYomiSortId( string key )
	{
		return getNumber( key, "yomiSortNo", -1 );
	}

	public int getSalePrice( string key )
	{
		return getNumber( key, "sellPrice", -1 );
	}

	public int getDedication( string key )
	{
		return getNumber( key, "dedication", 0 );
	}
}
