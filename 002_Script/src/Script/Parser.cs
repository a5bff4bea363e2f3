namespace Script
{
	/// <summary>
	/// The script parser. The Lexer hands each token's semantic value to it through Yylval.
	/// </summary>
	internal partial class Parser
	{
		public object Yylval { get; set; }
	}
}
