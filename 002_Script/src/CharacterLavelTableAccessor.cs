/*
 * Reads per-grade, per-level values from the characterLevel table, whose rows are keyed by grade
 * and level joined into one string. A missing row gives -1, or null for the bonus list, and stored
 * doubles are converted to int or long.
 */
using System;
using System.Collections;

public class CharacterLavelTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "characterLevel.json";

	public const string capTypeSS = "SS";
	public const string capTypeS  = "S";
	public const string capTypeA  = "A";
	public const string capTypeB  = "B";
	public const string capTypeC  = "C";

	public CharacterLavelTableAccessor() {
		setup();
	}

	public void setup() {
		reset( tableFilename_g, "characterLevel" );
	}

	/// <summary>
	/// Example: grade 3 and level 10 give the key 3_10.
	/// </summary>
	private string createKey( int grade, int level ) {
		return grade.ToString() + "_" + level.ToString(); 
	}

	// 次のレベルアップに必要な経験値を取得
	public int getNeedLevelUpExp( int grade, int nextLevel ) {
		Hashtable returnValue = @get( createKey( grade, nextLevel ) );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "exp" ];
	}

	// 指定したレベルによる全能力のボーナス値を取得.
	public ArrayList getBounus( int grade, int nowLevel ) {
		ArrayList ret = new ArrayList();
		Hashtable returnValue = @get( createKey( grade, nowLevel ) );
		if( returnValue == null ) {
			return null;
		}

		// Reads exactly five columns, bonus1 to bonus5, in that order.
		for( int i = 0; i < 5; ++i ) {
			ret.Add( ( int )( Double )returnValue[ "bonus" + ( i + 1 ) ] );
		}
		return ret;
	}

	// 格 * 指定レベルでのユニット素材取得ポイント取得.
	public int getMaterialPoint( int grade, int nowLevel ) {
		Hashtable returnValue = @get( createKey( grade, nowLevel ) );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "materialPoint" ];
	}

	// 指定したレベルによる強化に必要なコスト.
	public int getCost( int grade, int nowLevel ) {
		Hashtable returnValue = @get( createKey( grade, nowLevel ) );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "cost" ];
	}

	// 追加されるレベルを取得.
	public long getAddCapStatus( int grade, int nowLevel ) {
		Hashtable returnValue = @get( createKey( grade, nowLevel ) );
		if( returnValue == null ) {
			return -1;
		}
		// The cap value is returned as a long, unlike the other values here.
		return ( long )( Double )returnValue[ "cap" ];
	}
}
