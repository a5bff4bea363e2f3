/*
 * Tests the script engine at three levels: the lexer turning text into tokens, Calc.operation
 * combining values, and the interpreter running whole scripts. Run replaces the interpreter's
 * static file loaders with ones that yield the given source. It resets the engine before and
 * after, and restores the loaders in finally so later tests see the originals. Scripts report back
 * through a bound say function whose arguments are collected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Script;
using UnityEngine;
using Xunit;

// The script engine's lexer, arithmetic and interpreter.
[Collection("engine")]
public class ScriptTests
{
	/// <summary>
	/// Pairs each token code with its yylval, reading until yylex returns 0.
	/// </summary>
	static List<object[]> Lex(string text)
	{
		var lexer = new Lexer(new StringReader(text)) { Token = new Parser() };
		var tokens = new List<object[]>();
		for (int t = lexer.yylex(); t != 0; t = lexer.yylex())
			tokens.Add(new object[] { t, lexer.yylval });
		return tokens;
	}

	[Fact]
	public void ExpressionIsLexedAndCalculated()
	{
		var tokens = Lex("12 + 2.5");

		Assert.Equal(3, tokens.Count);
		Assert.Equal((int)'+', tokens[1][0]);
		// The lexed values are cast to int and double before adding: 12 + 2.5 gives 14.5.
		object lhs = Cast.abstract_cast<int>(tokens[0][1]);
		object rhs = Cast.abstract_cast<double>(tokens[2][1]);
		Assert.Equal(14.5, Calc.operation(Calc.OperationType.Add, lhs, rhs));
	}

	[Fact]
	public void IntegerDivisionTruncatesAndZeroDivisorGivesZero()
	{
		// Div truncates toward zero (-7 / 2 = -3.5, so -3), and Mod keeps the dividend's sign (-7
		// mod 3 = -1).
		Assert.Equal(-3, Calc.operation(Calc.OperationType.Div, -7, 2));
		Assert.Equal(0, Calc.operation(Calc.OperationType.Div, 5, 0));
		Assert.Equal(-1, Calc.operation(Calc.OperationType.Mod, -7, 3));
		Assert.Equal(-4.5f, Calc.operation(Calc.OperationType.Neg, 4.5f, 0));
	}

	[Fact]
	public void UnsignedRightOperandIsComputed()
	{
		Assert.Equal(5, Calc.operation(Calc.OperationType.Add, 2, 3u));
		// The string "0.5" is read as a number, so 0.5 + 3 gives 3.5.
		Assert.Equal(3.5, Calc.operation(Calc.OperationType.Add, "0.5", 3u));
	}

	// Runs source as the game's script player does with a local script, on a fresh engine; what the
	// script passes to say(...) is returned.
	static List<string> Run(string source)
	{
		var said = new List<string>();
		var savedFile = Interpreter.loadFile_g;
		var savedLocal = Interpreter.loadLocalFile_g;
		Engine.Reset();
		try
		{
			ServiceLocator<Configs>.Instance.IsLocalDevelopMode = true;
			Interpreter.loadFile_g = (name, resource) => Text(null);
			Interpreter.loadLocalFile_g = name => Text(source);
			var env = new Script.Environment();
			env.Funcstion.bind("say", new Functions.Proxy01<string>.Function(said.Add));
			var interpreter = new Interpreter(env);
			// The load enumerator is stepped by hand until it ends, so loading is complete before
			// play.
			for (IEnumerator e = interpreter.load("test"); e.MoveNext();) { }
			Assert.False(interpreter.IsError);
			bool ended = false;
			Assert.True(interpreter.play(() => ended = true));
			// Steps the engine at most 100 times, waiting for play's end callback to set ended.
			Assert.True(Engine.RunUntil(() => ended, 100));
			Assert.Empty(Engine.Exceptions);
		}
		finally
		{
			Interpreter.loadFile_g = savedFile;
			Interpreter.loadLocalFile_g = savedLocal;
			Engine.Reset();
		}
		return said;
	}

	static IEnumerator Text(string source)
	{
		yield return source;
	}

	[Fact]
	public void ElseRunsItsStatementAfterAFalseIf()
	{
		Assert.Equal(new[] { "else" }, Run("x = 1\nif (x == 2) say(\"then\")\nelse x = 3\nif (x == 3) say(\"else\")"));
	}

	[Fact]
	public void DecimalsReadTheSameUnderACommaLocale()
	{
		var saved = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so these checks show 2.5 in source and "1.5" in a
		// string are read the same as under a point locale.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(new[] { "x 2.5" }, Run("say(\"x \" . 2.5)"));
			Assert.Equal(3.5, Calc.operation(Calc.OperationType.Add, 2, "1.5"));
		}
		finally
		{
			CultureInfo.CurrentCulture = saved;
		}
	}
}
