//  Calc.cs

using System;
using System.Security.Cryptography;			
using System.Collections.Generic;

namespace Script
{
public static class Calc
{

	/// <summary>
	/// Order must match oprationList_, because operation indexes that array with (int)op.
	/// </summary>
	public	 enum	OperationType		{
		Add,
		Sub,
		Mul,
		Div,
		Mod,			// 剰余
		Neg,			// 負数
	};


	/// <summary>
	/// Domain a binary operation is computed in: Integer as int, Float as float, Number as double.
	/// </summary>
	private	 enum	TypeId				{
		Integer,
		Float,
		Number,
	};

	/// <summary>
	/// Each entry takes the chosen domain and both operands; Neg ignores rhs.
	/// </summary>
	private					delegate	object						Operation( TypeId type, object lhs, object rhs );
	static private			Operation[]								oprationList_;

	/// <summary>
	/// This table is keyed by lhs type and then by rhs type, and it yields the domain to compute
	/// in. uint has both a row and a column.
	/// </summary>
	static private			Dictionary<Type, Dictionary<Type, TypeId>>	calcMatrix_;
	
	// スタティックコンストラクタ
	static Calc()	{
		// オペレーターリスト初期化
		oprationList_	= new Operation[]{
			add,
			sub,
			mul,
			div,
			mod,
			neg,
		};


		// 型リストつくる
		calcMatrix_		= new Dictionary<Type, Dictionary<Type, TypeId>>();

		// 左辺判定ルール
		calcMatrix_.Add( typeof(bool),		new Dictionary<Type, TypeId>() );
		// Rows are keyed by lhs type; bool, int, uint, float, double and string each get one row,
		// filled below with all six columns.
		calcMatrix_.Add( typeof(int),		new Dictionary<Type, TypeId>() );
		calcMatrix_.Add( typeof(uint),		new Dictionary<Type, TypeId>() );
		calcMatrix_.Add( typeof(float),		new Dictionary<Type, TypeId>() );
		calcMatrix_.Add( typeof(double),	new Dictionary<Type, TypeId>() );
		calcMatrix_.Add( typeof(string),	new Dictionary<Type, TypeId>() );

		// 右辺判定ルール
		// Boolean と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(bool)].Add(	typeof(bool),	TypeId.Integer );
		// Rule across the table: any double or string side gives Number, else any float gives
		// Float, else Integer. Strings are parsed, not joined, so "2" + "3" yields 5.0.
		calcMatrix_[typeof(bool)].Add(	typeof(int),	TypeId.Integer );
		calcMatrix_[typeof(bool)].Add(	typeof(uint),	TypeId.Integer );
		calcMatrix_[typeof(bool)].Add(	typeof(float),	TypeId.Float );
		calcMatrix_[typeof(bool)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(bool)].Add(	typeof(string),	TypeId.Number );

		// Integer と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(int)].Add(	typeof(bool),	TypeId.Integer );
		calcMatrix_[typeof(int)].Add(	typeof(int),	TypeId.Integer );
		calcMatrix_[typeof(int)].Add(	typeof(uint),	TypeId.Integer );
		calcMatrix_[typeof(int)].Add(	typeof(float),	TypeId.Float );
		calcMatrix_[typeof(int)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(int)].Add(	typeof(string),	TypeId.Number );
		
		// UInteger と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(uint)].Add(	typeof(bool),	TypeId.Integer );
		// uint operands join the Integer domain and are read as int, so values above int.MaxValue
		// turn negative.
		calcMatrix_[typeof(uint)].Add(	typeof(int),	TypeId.Integer );
		calcMatrix_[typeof(uint)].Add(	typeof(uint),	TypeId.Integer );
		calcMatrix_[typeof(uint)].Add(	typeof(float),	TypeId.Float );
		calcMatrix_[typeof(uint)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(uint)].Add(	typeof(string),	TypeId.Number );

		// Float と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(float)].Add(	typeof(bool),	TypeId.Float );
		calcMatrix_[typeof(float)].Add(	typeof(int),	TypeId.Float );
		calcMatrix_[typeof(float)].Add(	typeof(uint),	TypeId.Float );
		calcMatrix_[typeof(float)].Add(	typeof(float),	TypeId.Float );
		calcMatrix_[typeof(float)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(float)].Add(	typeof(string),	TypeId.Number );

		// Number と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(double)].Add(	typeof(bool),	TypeId.Number );
		calcMatrix_[typeof(double)].Add(	typeof(int),	TypeId.Number );
		calcMatrix_[typeof(double)].Add(	typeof(uint),	TypeId.Number );
		calcMatrix_[typeof(double)].Add(	typeof(float),	TypeId.Number );
		calcMatrix_[typeof(double)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(double)].Add(	typeof(string),	TypeId.Number );

		// String と (Boolean, Integer, Float, Number, String)
		calcMatrix_[typeof(string)].Add(	typeof(bool),	TypeId.Number );
		calcMatrix_[typeof(string)].Add(	typeof(int),	TypeId.Number );
		calcMatrix_[typeof(string)].Add(	typeof(uint),	TypeId.Number );
		calcMatrix_[typeof(string)].Add(	typeof(float),	TypeId.Number );
		calcMatrix_[typeof(string)].Add(	typeof(double),	TypeId.Number );
		calcMatrix_[typeof(string)].Add(	typeof(string),	TypeId.Number );
	}

	/// <summary>
	/// Picks the domain from both operand types, then runs the matching operation; e.g. Add of 2
	/// and 1.5f gives 3.5f. Both operands must be non-null, even for Neg, because calcType calls
	/// GetType on each.
	/// </summary>
	static public	object	operation( OperationType op, object lhs, object rhs )	{
		return oprationList_[(int)op]( calcType(lhs, rhs), lhs, rhs );
	}

	static private	object	add( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		// int arithmetic wraps on overflow in C#'s default unchecked context.
		case TypeId.Integer:	return Cast.numeric_cast<int>(lhs)    + Cast.numeric_cast<int>(rhs);
		case TypeId.Float:		return Cast.numeric_cast<float>(lhs)  + Cast.numeric_cast<float>(rhs);
		case TypeId.Number:		return Cast.numeric_cast<double>(lhs) + Cast.numeric_cast<double>(rhs);
		default:				return null;
		}
	}
	static private	object	sub( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		case TypeId.Integer:	return Cast.numeric_cast<int>(lhs)    - Cast.numeric_cast<int>(rhs);
		case TypeId.Float:		return Cast.numeric_cast<float>(lhs)  - Cast.numeric_cast<float>(rhs);
		case TypeId.Number:		return Cast.numeric_cast<double>(lhs) - Cast.numeric_cast<double>(rhs);
		default:				return null;
		}
	}
	static private	object	mul( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		case TypeId.Integer:	return Cast.numeric_cast<int>(lhs)    * Cast.numeric_cast<int>(rhs);
		case TypeId.Float:		return Cast.numeric_cast<float>(lhs)  * Cast.numeric_cast<float>(rhs);
		case TypeId.Number:		return Cast.numeric_cast<double>(lhs) * Cast.numeric_cast<double>(rhs);
		default:				return null;
		}
	}
	static private	object	div( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		case TypeId.Integer: {
			int	r	= Cast.numeric_cast<int>(rhs);
			// A zero divisor yields 0 in the domain's type instead of throwing or giving infinity;
			// int division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3.
			return r == 0 ? 0 : Cast.numeric_cast<int>(lhs) / r;
		}
		case TypeId.Float: {
			float r	= Cast.numeric_cast<float>(rhs);
			return r == 0 ? 0 : Cast.numeric_cast<float>(lhs) / r;
		}
		case TypeId.Number: {
			double r	= Cast.numeric_cast<double>(rhs);
			return r == 0 ? 0 : Cast.numeric_cast<double>(lhs) / r;
		}
		default:				return null;
		}
	}
	static private	object	mod( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		case TypeId.Integer: {
			int	r	= Cast.numeric_cast<int>(rhs);
			// A zero divisor again yields 0; the result takes the sign of lhs, so -7 % 3 is -1.
			return r == 0 ? 0 : Cast.numeric_cast<int>(lhs) % r;
		}
		case TypeId.Float: {
			float r	= Cast.numeric_cast<float>(rhs);
			return r == 0 ? 0 : Cast.numeric_cast<float>(lhs) % r;
		}
		case TypeId.Number: {
			double r	= Cast.numeric_cast<double>(rhs);
			return r == 0 ? 0 : Cast.numeric_cast<double>(lhs) % r;
		}
		default:				return null;
		}
	}

	static private	object	neg( TypeId type, object lhs, object rhs ) {
		switch( type )	{
		// rhs only helped pick the domain; only lhs is negated.
		case TypeId.Integer:	return	-Cast.numeric_cast<int>(lhs);
		case TypeId.Float:		return	-Cast.numeric_cast<float>(lhs);
		case TypeId.Number:		return	-Cast.numeric_cast<double>(lhs);
		default:				return null;
		}
	}


	static private	TypeId	calcType( object lhs, object rhs ) {
		// A type outside the table, such as long, sends the whole operation to Number.
		if( !calcMatrix_.ContainsKey( lhs.GetType() ) )	return	TypeId.Number;
		if( !calcMatrix_.ContainsKey( rhs.GetType() ) )	return	TypeId.Number;
		// Both types are listed, so the inner table has an entry for the pair.
		return	calcMatrix_[ lhs.GetType() ][ rhs.GetType() ];
	}
}		//	Calc

}		//	Script

//	End of File
