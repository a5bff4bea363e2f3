using System.Collections.Generic;
using System.IO;
using Script;
using Xunit;

// The script engine's lexer and arithmetic.
public class ScriptTests
{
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
		object lhs = Cast.abstract_cast<int>(tokens[0][1]);
		object rhs = Cast.abstract_cast<double>(tokens[2][1]);
		Assert.Equal(14.5, Calc.operation(Calc.OperationType.Add, lhs, rhs));
	}

	[Fact]
	public void IntegerDivisionTruncatesAndZeroDivisorGivesZero()
	{
		Assert.Equal(-3, Calc.operation(Calc.OperationType.Div, -7, 2));
		Assert.Equal(0, Calc.operation(Calc.OperationType.Div, 5, 0));
		Assert.Equal(-1, Calc.operation(Calc.OperationType.Mod, -7, 3));
		Assert.Equal(-4.5f, Calc.operation(Calc.OperationType.Neg, 4.5f, 0));
	}

	[Fact]
	public void UnsignedRightOperandIsComputed()
	{
		Assert.Equal(5, Calc.operation(Calc.OperationType.Add, 2, 3u));
		Assert.Equal(3.5, Calc.operation(Calc.OperationType.Add, "0.5", 3u));
	}
}
