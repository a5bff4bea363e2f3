/*
 * Reads per-grade values from the characterGrade table, whose rows are keyed by the grade number
 * as a string. Each getter returns -1 when the grade has no row and converts numbers stored as
 * double to int.
 */
using System;
using System.Collections;

public class CharacterGradeTableAccessor : TableAccessorCore {
	private const string tableFilename_g = "characterGrade.json";
	
	/// <summary>
	/// Column-name prefixes: appending a grade forms the column name. gradeMax with fablicGrade 2
	/// reads gradeMax2, and combineMin with foodGrade 3 reads combineMin3.
	/// </summary>
	private const string gradeMin = "gradeMin";
	private const string gradeMax = "gradeMax";
	private const string combineMin = "combineMin";
	private const string combineMax = "combineMax";

	public CharacterGradeTableAccessor() {
		setup();
	}

	public void setup() {
		reset( tableFilename_g, "characterGrade" );
	}

	// 強化に必要なコストの値を取得.
	public int getGradeUpCost( int grade ) {
		Hashtable returnValue = @get( grade.ToString() );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "cost" ];
	}

	// 追加されるレベルのキャップを取得.
	public int getLevelCap( int grade ) {
		Hashtable returnValue = @get( grade.ToString( ) );
		if ( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "levelCap" ];
	}

	// 成功率の最大値を取得
	public int getSuccessPercentageMax( int grade, int fablicGrade ) {
		Hashtable returnValue = @get( grade.ToString( ) );
		if ( returnValue == null ) {
			return -1;
		}
		// A missing column makes the unboxing cast throw instead of returning -1.
		return ( int )( Double )returnValue[ gradeMax + fablicGrade.ToString() ];
	}

	// 成功率の最小値を取得
	public int getSuccessPercentageMin( int grade, int fablicGrade ) {
		Hashtable returnValue = @get( grade.ToString( ) );
		if ( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ gradeMin + fablicGrade.ToString() ];
	}

	// 合成成功時の経験値の最小値を取得
	public int getCombineMin( int grade, int foodGrade ) {
		Hashtable returnValue = @get( grade.ToString() );
		if ( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ combineMin + foodGrade.ToString() ];
	}

	// 合成成功時の経験値の最大値を取得
	public int getCombineMax( int grade, int foodGrade ) {
		Hashtable returnValue = @get( grade.ToString() );
		if ( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ combineMax + foodGrade.ToString() ];
	}
}
