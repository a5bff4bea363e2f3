/*
 * Wraps an integer token code. The implicit conversions let yylex return plain ints or chars and
 * let callers read the code back as an int.
 */
namespace Script
{
    internal class Yytoken
    {
        public Yytoken()
        {
        }

        public Yytoken(int t)
        {
            Token = t;
        }

        public int Token { get; private set; }

        public static implicit operator Yytoken(int t)
        {
            return new Yytoken(t);
        }

        public static implicit operator int(Yytoken y)
        {
            return y.Token;
        }
    }
}
