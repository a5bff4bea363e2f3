//  Cast.cs

using System;
using System.Security.Cryptography;			
using System.Collections.Generic;

namespace Script
{
public static class Cast
{

	/// <summary>
	/// Converts one boxed value to another type and returns it boxed.
	/// </summary>
	private					delegate	object						Parser( object value );
	/// <summary>
	/// Keyed by source type, then target type; each of the six listed types has a converter to each
	/// of the six.
	/// </summary>
	static private			Dictionary<Type, Dictionary<Type, Parser>>	castMatrix_;

	// スタティックコンストラクタ
	static Cast()	{
		// 型リストつくる
		castMatrix_		= new Dictionary<Type, Dictionary<Type, Parser>>();

		// 左辺判定ルール
		castMatrix_.Add( typeof(bool),		new Dictionary<Type, Parser>() );
		castMatrix_.Add( typeof(int),		new Dictionary<Type, Parser>() );
		castMatrix_.Add( typeof(uint),		new Dictionary<Type, Parser>() );
		castMatrix_.Add( typeof(float),		new Dictionary<Type, Parser>() );
		castMatrix_.Add( typeof(double),	new Dictionary<Type, Parser>() );
		castMatrix_.Add( typeof(string),	new Dictionary<Type, Parser>() );

		// 右辺判定ルール
		// Boolean と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(bool)].Add(		typeof(bool),	new Parser(nop) );
		// Same-type pairs map to nop and return the value object itself; every other pair
		// converts.
		castMatrix_[typeof(bool)].Add(		typeof(int),	new Parser(boolToInt) );
		castMatrix_[typeof(bool)].Add(		typeof(uint),	new Parser(boolToUInt) );
		castMatrix_[typeof(bool)].Add(		typeof(float),	new Parser(boolToFloat) );
		castMatrix_[typeof(bool)].Add(		typeof(double),	new Parser(boolToDouble) );
		castMatrix_[typeof(bool)].Add(		typeof(string),	new Parser(toString) );

		// Integer と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(int)].Add(		typeof(bool),	new Parser(intToBool) );
		castMatrix_[typeof(int)].Add(		typeof(int),	new Parser(nop) );
		castMatrix_[typeof(int)].Add(		typeof(uint),	new Parser(intToUInt) );
		castMatrix_[typeof(int)].Add(		typeof(float),	new Parser(intToFloat) );
		castMatrix_[typeof(int)].Add(		typeof(double),	new Parser(intToDouble) );
		castMatrix_[typeof(int)].Add(		typeof(string),	new Parser(toString) );
		
		// UInteger と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(uint)].Add(		typeof(bool),	new Parser(uintToBool) );
		castMatrix_[typeof(uint)].Add(		typeof(int),	new Parser(uintToInt) );
		castMatrix_[typeof(uint)].Add(		typeof(uint),	new Parser(nop) );
		castMatrix_[typeof(uint)].Add(		typeof(float),	new Parser(uintToFloat) );
		castMatrix_[typeof(uint)].Add(		typeof(double),	new Parser(uintToDouble) );
		castMatrix_[typeof(uint)].Add(		typeof(string),	new Parser(toString) );

		// Float と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(float)].Add(		typeof(bool),	new Parser(floatToBool) );
		castMatrix_[typeof(float)].Add(		typeof(int),	new Parser(floatToInt) );
		castMatrix_[typeof(float)].Add(		typeof(uint),	new Parser(floatToUInt) );
		castMatrix_[typeof(float)].Add(		typeof(float),	new Parser(nop) );
		castMatrix_[typeof(float)].Add(		typeof(double),	new Parser(floatToDouble) );
		castMatrix_[typeof(float)].Add(		typeof(string),	new Parser(toString) );

		// Number と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(double)].Add(	typeof(bool),	new Parser(doubleToBool) );
		castMatrix_[typeof(double)].Add(	typeof(int),	new Parser(doubleToInt) );
		castMatrix_[typeof(double)].Add(	typeof(uint),	new Parser(doubleToUInt) );
		castMatrix_[typeof(double)].Add(	typeof(float),	new Parser(doubleToFloat) );
		castMatrix_[typeof(double)].Add(	typeof(double),	new Parser(nop) );
		castMatrix_[typeof(double)].Add(	typeof(string),	new Parser(toString) );

		// String と (Boolean, Integer, UInteger, Float, Number, String)
		castMatrix_[typeof(string)].Add(	typeof(bool),	new Parser(boolParse) );
		// From string every target is parsed; a failed parse yields the target's default, so "abc"
		// becomes 0 or false.
		castMatrix_[typeof(string)].Add(	typeof(int),	new Parser(intParse) );
		castMatrix_[typeof(string)].Add(	typeof(uint),	new Parser(uintParse) );
		castMatrix_[typeof(string)].Add(	typeof(float),	new Parser(floatParse) );
		castMatrix_[typeof(string)].Add(	typeof(double),	new Parser(numberParse) );
		castMatrix_[typeof(string)].Add(	typeof(string),	new Parser(nop) );
	}

	
	//	boolean -> XXXX;
	static private	object	boolParse( object value )		{
		// bool.TryParse accepts "true" or "false" in any letter case; anything else leaves a at
		// false.
		bool a;
		bool.TryParse((string)value, out a);
		return	a;
	}
	/// <summary>
	/// true maps to 1 and false to 0 in each numeric type.
	/// </summary>
	static private	object	boolToInt( object value )		{ return	(bool)value ? 1 : 0; }
	static private	object	boolToUInt( object value )		{ return	(bool)value ? 1u : 0u; }
	static private	object	boolToFloat( object value )		{ return	(bool)value ? 1.0f : 0.0f; }
	static private	object	boolToDouble( object value )	{ return	(bool)value ? 1.0 : 0.0; }


	//	Integer -> XXXX;
	static private	object	intToBool( object value )			{ return	!(0 == (int)value); }
	/// <summary>
	/// Unchecked conversion, so -1 becomes 4294967295.
	/// </summary>
	static private	object	intToUInt( object value )			{ return (uint)(int)value; }
	static private	object	intToFloat( object value )			{ return (float)(int)value; }
	static private	object	intToDouble( object value )			{ return (double)(int)value; }
	
	//	UInteger -> XXXX;
	static private	object	uintToBool( object value )			{ return	!(0 == (uint)value); }
	/// <summary>
	/// Values above int.MaxValue wrap negative, e.g. 4294967295 becomes -1.
	/// </summary>
	static private	object	uintToInt( object value )			{ return (int)(uint)value; }
	static private	object	uintToFloat( object value )			{ return (float)(uint)value; }
	static private	object	uintToDouble( object value )		{ return (double)(uint)value; }
	
	//	Float -> XXXX;
	static private	object	floatToBool( object value )			{ return	!(Math.Abs((float)value) < 0.00001f); }
	/// <summary>
	/// Truncates toward zero: 2.9 gives 2 and -2.9 gives -2. floatToBool above counts any magnitude
	/// under 0.00001 as false, and doubleToBool does the same for double.
	/// </summary>
	static private	object	floatToInt( object value )			{ return (int)(float)value; }
	static private	object	floatToUInt( object value )			{ return (uint)(float)value; }
	static private	object	floatToDouble( object value )		{ return (double)(float)value; }
	
	//	Double -> XXXX;
	static private	object	doubleToBool( object value )		{ return	!(Math.Abs((double)value) < 0.00001); }
	static private	object	doubleToInt( object value )			{ return (int)(double)value; }
	static private	object	doubleToUInt( object value )		{ return (uint)(double)value; }
	/// <summary>
	/// Narrowing to float keeps only about seven significant digits.
	/// </summary>
	static private	object	doubleToFloat( object value )		{ return (float)(double)value; }

	static private	object	cast<T>( object value )		{ return (T)value; }
	static private	object	intParse( object value )	{
		int a;
		// int.TryParse takes only whole numbers, so "1.5" fails and returns 0.
		int.TryParse((string)value, out a);
		return	a;
	}
	static private	object	uintParse( object value )	{
		uint a;
		// "-1" fails to parse as uint and returns 0 rather than wrapping.
		uint.TryParse((string)value, out a);
		return	a;
	}
	static private	object	floatParse( object value )	{
		float a;
		// The parse uses the invariant culture, so "1.5" reads the same under every locale.
		float.TryParse((string)value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out a);
		return	a;
	}
	static private	object	numberParse( object value )	{
		double a;
		// Same rules as floatParse at double precision; thousands separators are accepted, so
		// "1,000.5" reads as 1000.5.
		double.TryParse((string)value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out a);
		return	a;
	}

	//	それ以外 -> XXXX;
	static private	object	toString( object value )	{
		// The invariant culture also applies here, so numbers read back by the parsers above.
		return	Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture );
	}
	
	static private	object	nop( object value )			{ return	value; }
	
	/// <summary>
	/// Returns null for null, and the value unchanged when either its type or T is outside the
	/// table; otherwise the converter result, e.g. abstract_cast&lt;int&gt;("12") gives a boxed 12.
	/// </summary>
	static public	object	abstract_cast<T>( object value )	{
		if( null == value )	return	value;
		if( !castMatrix_.ContainsKey( typeof(T) ) )			return	value;
		if( !castMatrix_.ContainsKey( value.GetType() ) )	return	value;
		
		return	castMatrix_[ value.GetType() ][ typeof(T) ]( value );
	}

	/// <summary>
	/// Unlike abstract_cast, null or an unlisted source or target type yields zero converted to T
	/// (false for bool) instead of the original value.
	/// </summary>
	static public	T	numeric_cast<T>( object value )	where T : struct	{
		if( null == value )	{
			return (T)System.Convert.ChangeType( 0, typeof(T) );
		}
		if( !castMatrix_.ContainsKey( typeof(T) ) )			{
			return (T)System.Convert.ChangeType( 0, typeof(T) );
		}
		if( !castMatrix_.ContainsKey( value.GetType() ) ) {
			return (T)System.Convert.ChangeType( 0, typeof(T) );
		}
		// The lookup cannot miss here: both types are rows and every row has all six columns. For
		// example, numeric_cast<int>(2.9f) runs floatToInt and gives 2.
		Parser	c	= castMatrix_[ value.GetType() ][ typeof(T) ];
		return	(T)c( value );
	}

	/// <summary>
	/// Unboxes or casts the result of abstract_cast to T. If that result was left unconverted and
	/// is not a T, the cast throws InvalidCastException; a null value with a struct T throws
	/// NullReferenceException.
	/// </summary>
	static public	T	auto_cast<T>( object value )	{ return	(T)abstract_cast<T>(value); }

}		//	Cast

}		//	Script
