using System;

namespace Script
{
    internal class Lexer
    {
        /// <summary>
        /// This character denotes the end of file
        /// </summary>
        public const int YYEOF = - 1;

        /// <summary>
        /// initial size of the lookahead buffer
        /// </summary>
        private const int ZZ_BUFFERSIZE = 16384;

        /// <summary>
        /// Lexical states
        /// </summary>
        public const int COMMENT = 1;

        public const int YYINITIAL = 0;
        public const int STRING = 3;
        public const int MESSAGE = 2;
        /// <summary>
        /// Translates characters to character classes
        /// </summary>
        private static readonly ushort[] ZZ_CMAP_PACKED =
        {
            9, 9, 1, 3, 1, 2, 2, 9, 1, 1, 18, 9, 1, 3, 1, 14, 1, 36, 2, 0,
            1, 34, 1, 12, 1, 9, 2, 35, 2, 34, 1, 35, 1, 34, 1, 7, 1, 10, 1, 5,
            9, 6, 1, 33, 1, 9, 1, 16, 1, 13, 1, 15, 1, 9, 1, 0, 26, 4, 1, 34,
            1, 9, 1, 34, 1, 9, 1, 4, 1, 9, 1, 32, 1, 25, 1, 4, 1, 30, 1, 18,
            1, 8, 1, 21, 1, 4, 1, 17, 2, 4, 1, 19, 1, 26, 1, 31, 1, 22, 1, 27,
            1, 4, 1, 28, 1, 20, 1, 23, 1, 24, 2, 4, 1, 29, 2, 4, 1, 37, 1, 11,
            1, 38, 2, 9, 37, 0, 1, 0, 8088, 0, 1, 9, 4033, 0, 1, 0, 53088, 0, 63, 9,
            96, 0, 0
        };

        /// <summary>
        /// Translates characters to character classes
        /// </summary>
        private static readonly char[] ZZ_CMAP = zzUnpackCMap(ZZ_CMAP_PACKED);

        private static readonly ushort[] ZZ_ACTION_PACKED_0 =
        {
            2, 0, 1, 1, 1, 0, 2, 2, 1, 3, 1, 4, 1, 5, 2, 6, 1, 7, 1, 5,
            4, 7, 1, 2, 2, 7, 6, 5, 1, 8, 1, 9, 1, 10, 2, 11, 1, 12, 1, 1,
            1, 13, 1, 14, 1, 1, 1, 13, 1, 15, 2, 16, 1, 17, 1, 18, 1, 19, 1, 5,
            1, 20, 1, 21, 1, 22, 1, 23, 1, 24, 1, 25, 1, 26, 1, 27, 8, 5, 1, 0,
            1, 28, 4, 5, 1, 29, 4, 5, 1, 30, 2, 5, 1, 31, 2, 5, 1, 32, 1, 33,
            1, 5, 1, 34, 2, 5, 1, 35, 1, 5, 1, 36, 1, 5, 1, 37, 1, 38, 0
        };

        /// <summary>
        /// Translates DFA states to action switch labels.
        /// </summary>
        private static readonly int[] ZZ_ACTION = zzUnpackAction();

        private static readonly ushort[] ZZ_ROWMAP_PACKED_0 =
        {
            0, 0, 0, 39, 0, 78, 0, 117, 0, 156, 0, 195, 0, 156, 0, 234, 0, 273, 0, 312,
            0, 351, 0, 156, 0, 390, 0, 429, 0, 468, 0, 507, 0, 546, 0, 585, 0, 624, 0, 663,
            0, 702, 0, 741, 0, 780, 0, 819, 0, 858, 0, 897, 0, 156, 0, 156, 0, 156, 0, 156,
            0, 936, 0, 156, 0, 975, 0, 1014, 0, 1053, 0, 1092, 0, 156, 0, 156, 0, 156, 0, 1131,
            0, 156, 0, 156, 0, 1170, 0, 1209, 0, 156, 0, 156, 0, 156, 0, 156, 0, 156, 0, 156,
            0, 156, 0, 273, 0, 1248, 0, 1287, 0, 1326, 0, 1365, 0, 1404, 0, 1443, 0, 1482, 0, 1521,
            0, 1014, 0, 156, 0, 1560, 0, 1599, 0, 1638, 0, 1677, 0, 273, 0, 1716, 0, 1755, 0, 1794,
            0, 1833, 0, 273, 0, 1872, 0, 1911, 0, 273, 0, 1950, 0, 1989, 0, 273, 0, 273, 0, 2028,
            0, 273, 0, 2067, 0, 2106, 0, 273, 0, 2145, 0, 273, 0, 2184, 0, 273, 0, 273, 0
        };

        /// <summary>
        /// Translates a state to a row index in the transition table
        /// </summary>
        private static readonly int[] ZZ_ROWMAP = zzUnpackRowMap();

        private static readonly ushort[] ZZ_TRANS_PACKED_0 =
        {
            1, 5, 1, 6, 1, 7, 1, 8, 1, 9, 1, 10, 1, 11, 1, 12, 1, 13, 1, 5,
            1, 14, 1, 15, 1, 16, 1, 17, 1, 18, 1, 19, 1, 20, 1, 21, 1, 22, 2, 9,
            1, 23, 1, 9, 1, 24, 4, 9, 1, 25, 1, 9, 1, 26, 2, 9, 1, 27, 2, 12,
            1, 28, 1, 29, 1, 5, 1, 30, 1, 31, 1, 32, 36, 30, 1, 33, 1, 34, 1, 33,
            1, 35, 1, 36, 3, 37, 1, 36, 4, 37, 2, 33, 2, 37, 16, 36, 2, 37, 1, 33,
            2, 37, 1, 38, 1, 39, 1, 40, 1, 41, 33, 39, 1, 42, 2, 39, 41, 0, 1, 7,
            39, 0, 1, 8, 39, 0, 3, 9, 1, 0, 1, 9, 8, 0, 16, 9, 13, 0, 1, 43,
            36, 0, 2, 11, 1, 43, 35, 0, 3, 9, 1, 0, 1, 9, 8, 0, 15, 9, 1, 44,
            16, 0, 1, 45, 39, 0, 1, 46, 39, 0, 1, 47, 39, 0, 1, 48, 38, 0, 1, 49,
            38, 0, 1, 50, 38, 0, 1, 51, 29, 0, 3, 9, 1, 0, 1, 52, 8, 0, 9, 9,
            1, 53, 6, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 2, 9, 1, 54, 9, 9,
            1, 55, 1, 9, 1, 56, 1, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 5, 9,
            1, 57, 10, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 11, 9, 1, 58, 4, 9,
            10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 1, 9, 1, 59, 14, 9, 10, 0, 3, 9,
            1, 0, 1, 9, 8, 0, 1, 9, 1, 60, 14, 9, 8, 0, 1, 32, 36, 0, 1, 33,
            1, 61, 2, 33, 1, 36, 3, 0, 1, 36, 4, 0, 2, 33, 2, 0, 16, 36, 2, 0,
            1, 33, 5, 0, 1, 33, 36, 0, 1, 33, 1, 61, 1, 33, 1, 35, 1, 36, 3, 0,
            1, 36, 4, 0, 2, 33, 2, 0, 16, 36, 2, 0, 1, 33, 3, 0, 1, 33, 1, 61,
            2, 33, 3, 36, 1, 0, 1, 36, 4, 0, 2, 33, 2, 0, 16, 36, 2, 0, 1, 33,
            5, 0, 1, 41, 41, 0, 2, 43, 1, 0, 1, 62, 34, 0, 3, 9, 1, 0, 1, 9,
            8, 0, 2, 9, 1, 63, 13, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 10, 9,
            1, 64, 5, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 3, 9, 1, 65, 12, 9,
            10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 1, 66, 15, 9, 10, 0, 3, 9, 1, 0,
            1, 9, 8, 0, 13, 9, 1, 67, 2, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            3, 9, 1, 68, 2, 9, 1, 69, 9, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            7, 9, 1, 70, 8, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 6, 9, 1, 71,
            9, 9, 10, 0, 3, 9, 1, 0, 1, 72, 8, 0, 16, 9, 10, 0, 3, 9, 1, 0,
            1, 9, 8, 0, 3, 9, 1, 73, 12, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            5, 9, 1, 74, 10, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 1, 9, 1, 75,
            14, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 6, 9, 1, 76, 9, 9, 10, 0,
            3, 9, 1, 0, 1, 9, 8, 0, 7, 9, 1, 77, 8, 9, 10, 0, 3, 9, 1, 0,
            1, 9, 8, 0, 5, 9, 1, 78, 10, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            1, 9, 1, 79, 14, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 7, 9, 1, 80,
            8, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 1, 9, 1, 81, 14, 9, 10, 0,
            3, 9, 1, 0, 1, 9, 8, 0, 11, 9, 1, 82, 4, 9, 10, 0, 3, 9, 1, 0,
            1, 9, 8, 0, 3, 9, 1, 83, 12, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            8, 9, 1, 84, 7, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 11, 9, 1, 85,
            4, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0, 6, 9, 1, 86, 9, 9, 10, 0,
            3, 9, 1, 0, 1, 9, 8, 0, 7, 9, 1, 87, 8, 9, 10, 0, 3, 9, 1, 0,
            1, 9, 8, 0, 14, 9, 1, 88, 1, 9, 10, 0, 3, 9, 1, 0, 1, 9, 8, 0,
            8, 9, 1, 89, 7, 9, 6, 0, 0
        };

        /// <summary>
        /// The transition table of the DFA
        /// </summary>
        private static readonly int[] ZZ_TRANS = zzUnpackTrans();

        /// <summary>
        /// ZZ_ERROR_MSG[ZZ_UNKNOWN_ERROR]: unknown internal scanner error
        /// ZZ_ERROR_MSG[ZZ_NO_MATCH]: error message for when scanner matches the input stream but does not accept it
        /// ZZ_ERROR_MSG[ZZ_PUSHBACK_2BIG]: error message for when yypushback(int) has been called with a too large arguement
        /// </summary>
        private static readonly System.String[] ZZ_ERROR_MSG =
        {
            "Unkown internal scanner error", "Error: could not match input", "Error: pushback value was too large"
        };

        private static readonly ushort[] ZZ_ATTRIBUTE_PACKED_0 =
        {
            2, 0, 1, 1, 1, 0, 1, 9, 1, 1, 1, 9, 4, 1, 1, 9, 14, 1, 4, 9,
            1, 1, 1, 9, 4, 1, 3, 9, 1, 1, 2, 9, 2, 1, 7, 9, 9, 1, 1, 0,
            1, 9, 27, 1, 0
        };

        /// <summary>
        /// ZZ_ATTRIBUTE[aState] contains the attributes of state  aState
        /// </summary>
        private static readonly int[] ZZ_ATTRIBUTE = zzUnpackAttribute();

        /// <summary>
        /// the input device
        /// </summary>
        private System.IO.TextReader zzReader;

        /// <summary>
        /// the current state of the DFA
        /// </summary>
        private int zzState;

        /// <summary>
        /// the current lexical state
        /// </summary>
        private int zzLexicalState;

        /// <summary>
        /// this buffer contains the current text to be matched and is
        /// the source of the yytext() string 
        /// </summary>
        private char[] zzBuffer = new char[ZZ_BUFFERSIZE];

        /// <summary>
        /// the text position at the last accepting state
        /// </summary>
        private int zzMarkedPos;

        /// <summary>
        /// the text position at the last state to be included in yytext
        /// </summary>
        private int zzPushbackPos;

        /// <summary>
        /// startRead marks the beginning of the yytext() string in the buffer
        /// endRead marks the last character in the buffer, that has been read from input
        /// </summary>
        private int zzCurrentPos, zzStartRead, zzEndRead;

        private int yyline, yychar, yycolumn;

        /// <summary>
        /// zzAtBOL == true if the scanner is currently at the beginning of a line
        /// </summary>
        private bool zzAtBOL = true;

        /// <summary>
        /// zzAtEOF == true if the scanner is at the EOF
        /// </summary>
        private bool zzAtEOF;

        /// <summary>
        /// denotes if the user-EOF-code has already been executed
        /// </summary>
        private bool zzEOFDone;

        public static int Line
        {
            get { return line; }
        }

        public bool IsEnd()
        {
            return zzAtEOF;
        }

        public Parser Token { get; set; }

        public object yylval
        {
            get
            {
                return Token.Yylval;
            }
            set
            {
                Token.Yylval = value;
            }
        }

        public void print(System.String msg)
        {
        }

        /// <summary> Get line count:
        /// 
        /// </summary>
        private int getLineCount(System.String msg)
        {
            return msg.Length - msg.Replace("\n", System.String.Empty).Length;
        }


        /// <summary> Unpacks the compressed character translation table.
        /// 
        /// </summary>
        /// <param name="packed">the packed character translation table
        /// </param>
        /// <returns> the unpacked character translation table
        /// </returns>
        private static char[] zzUnpackCMap(ushort[] packed)
        {
            char[] map = new char[0x10000];
            int i = 0;
            /* index in packed string  */
            int j = 0;
            /* index in unpacked array */
            while (i < 142)
            {
                int count = packed[i++];
                char value_Renamed = (char)packed[i++];
                do
                    map[j++] = value_Renamed;
                while (--count > 0);
            }
            return map;
        }


        /// <summary> Refills the input buffer.
        /// 
        /// </summary>
        /// <returns>  <code>false</code>, iff there was new input.
        /// 
        /// </returns>
        /// <exception cref="System.Exception">  if any I/O-Error occurs
        /// </exception>
        private bool zzRefill()
        {
            /* first: make room (if you can) */
            if (zzStartRead > 0)
            {
                System.Array.Copy(zzBuffer, zzStartRead, zzBuffer, 0, zzEndRead - zzStartRead);

                /* translate stored positions */
                zzEndRead -= zzStartRead;
                zzCurrentPos -= zzStartRead;
                zzMarkedPos -= zzStartRead;
                zzPushbackPos -= zzStartRead;
                zzStartRead = 0;
            }

            /* is the buffer big enough? */
            if (zzCurrentPos >= zzBuffer.Length)
            {
                /* if not: blow it up */
                char[] newBuffer = new char[zzCurrentPos * 2];
                System.Array.Copy(zzBuffer, 0, newBuffer, 0, zzBuffer.Length);
                zzBuffer = newBuffer;
            }

            /* finally: fill the buffer with new input */
            int numRead = zzReader.Read(zzBuffer, zzEndRead, (zzBuffer.Length - zzEndRead));

            if (numRead > 0)
            {
                zzEndRead += numRead;
                return false;
            }
            return true;
        }


        /// <summary> Closes the input stream.</summary>
        public void yyclose()
        {
            zzAtEOF = true; /* indicate end of file */
            zzEndRead = zzStartRead; /* invalidate buffer    */

            if (zzReader != null)
                zzReader.Close();
        }


        /// <summary> Resets the scanner to read from a new input stream.
        /// Does not close the old reader.
        /// 
        /// All internal variables are reset, the old input stream 
        /// <b>cannot</b> be reused (internal buffer is discarded and lost).
        /// Lexical state is set to <tt>YY_INITIAL</tt>.
        /// 
        /// </summary>
        /// <param name="reader">the new input stream 
        /// </param>
        public void yyreset(System.IO.TextReader reader)
        {
            zzReader = reader;
            zzAtBOL = true;
            zzAtEOF = false;
            zzEndRead = zzStartRead = 0;
            zzCurrentPos = zzMarkedPos = zzPushbackPos = 0;
            yyline = yychar = yycolumn = 0;
            zzLexicalState = YYINITIAL;
        }


        /// <summary> Returns the current lexical state.</summary>
        public int yystate()
        {
            return zzLexicalState;
        }


        /// <summary> Enters a new lexical state
        /// 
        /// </summary>
        /// <param name="newState">the new lexical state
        /// </param>
        public void yybegin(int newState)
        {
            zzLexicalState = newState;
        }


        /// <summary> Returns the text matched by the current regular expression.</summary>
        public System.String yytext()
        {
            return new System.String(zzBuffer, zzStartRead, zzMarkedPos - zzStartRead);
        }


        /// <summary> Returns the character at position <tt>pos</tt> from the 
        /// matched text. 
        /// 
        /// It is equivalent to yytext().charAt(pos), but faster
        /// 
        /// </summary>
        /// <param name="pos">the position of the character to fetch. 
        /// A value from 0 to yylength()-1.
        /// 
        /// </param>
        /// <returns> the character at position pos
        /// </returns>
        public char yycharat(int pos)
        {
            return zzBuffer[zzStartRead + pos];
        }


        /// <summary> Returns the length of the matched text region.</summary>
        public int yylength()
        {
            return zzMarkedPos - zzStartRead;
        }


        /// <summary> Reports an error that occured while scanning.
        /// 
        /// In a wellformed scanner (no or only correct usage of 
        /// yypushback(int) and a match-all fallback rule) this method 
        /// will only be called with things that "Can't Possibly Happen".
        /// If this method is called, something is seriously wrong
        /// (e.g. a JFlex bug producing a faulty scanner etc.).
        /// 
        /// Usual syntax/scanner level error handling should be done
        /// in error fallback rules.
        /// 
        /// </summary>
        /// <param name="errorCode">the code of the errormessage to display
        /// </param>
        private void zzScanError(int errorCode)
        {
            System.String message;
            try
            {
                message = ZZ_ERROR_MSG[errorCode];
            }
            catch (System.IndexOutOfRangeException)
            {
                message = ZZ_ERROR_MSG[ZZ_UNKNOWN_ERROR];
            }

            throw new System.Exception(message);
        }


        /// <summary> Pushes the specified amount of characters back into the input stream.
        /// 
        /// They will be read again by then next call of the scanning method
        /// 
        /// </summary>
        /// <param name="number">the number of characters to be read again.
        /// This number must not be greater than yylength()!
        /// </param>
        public void yypushback(int number)
        {
            if (number > yylength())
                zzScanError(ZZ_PUSHBACK_2BIG);

            zzMarkedPos -= number;
        }


        /// <summary> Contains user EOF-code, which will be executed exactly once,
        /// when the end of file is reached
        /// </summary>
        private void zzDoEOF()
        {
            if (!zzEOFDone)
            {
                zzEOFDone = true;
                line = 1;
            }
        }


        /// <summary> Resumes scanning until the next regular expression is matched,
        /// the end of input is encountered or an I/O-Error occurs.
        /// 
        /// </summary>
        /// <returns>      the next token
        /// </returns>
        /// <exception cref="System.IO.IOException"> if any I/O-Error occurs
        /// </exception>
        public Yytoken yylex()
        {
            int
                zzInput;
            int
                zzAction;

            // cached fields:
            int
                zzCurrentPosL;

            int
                zzMarkedPosL;

            int
                zzEndReadL = zzEndRead;

            var
                zzBufferL = zzBuffer;

            var
                zzCMapL = ZZ_CMAP;

            var
                zzTransL = ZZ_TRANS;

            var
                zzRowMapL = ZZ_ROWMAP;

            var
                zzAttrL = ZZ_ATTRIBUTE;

            while (true)
            {
                zzCurrentPosL = zzMarkedPosL = zzMarkedPos;

                yychar += zzMarkedPosL - zzStartRead;
                zzAction = - 1;

                zzStartRead = zzCurrentPosL;
                zzCurrentPos = zzCurrentPosL;

                zzState = zzLexicalState;

                while (true)
                {
                    if (zzCurrentPosL < zzEndReadL)
                        zzInput = zzBufferL[zzCurrentPosL++];
                    else if (zzAtEOF)
                    {
                        zzInput = - 1;
                        break;
                    }
                    else
                    {
                        // store back cached positions
                        zzCurrentPos = zzCurrentPosL;
                        zzMarkedPos = zzMarkedPosL;
                        bool eof = zzRefill();
                        // get translated positions and possibly new buffer
                        zzCurrentPosL = zzCurrentPos;
                        zzMarkedPosL = zzMarkedPos;
                        zzBufferL = zzBuffer;
                        zzEndReadL = zzEndRead;
                        if (eof)
                        {
                            zzInput = - 1;
                            break;
                        }
                        else
                        {
                            zzInput = zzBufferL[zzCurrentPosL++];
                        }
                    }
                    int zzNext = zzTransL[zzRowMapL[zzState] + zzCMapL[zzInput]];
                    if (zzNext == - 1)
                        break;
                    zzState = zzNext;

                    int zzAttributes = zzAttrL[zzState];
                    if ((zzAttributes & 1) == 1)
                    {
                        zzAction = zzState;
                        zzMarkedPosL = zzCurrentPosL;
                        if ((zzAttributes & 8) == 8)
                            break;
                    }
                }

                // store back cached position
                zzMarkedPos = zzMarkedPosL;

                switch (zzAction < 0 ? zzAction : ZZ_ACTION[zzAction])
                {
                case 11:
                    {
                    }
                    break;
                case 36:
                    {
                        return 264;
                    }
                case 15:
                    {
                        yybegin(YYINITIAL);
                    }
                    break;
                case 9:
                    {
                        yylval = System.String.Empty;
                        yybegin(STRING);
                    }
                    break;
                case 13:
                    {
                        print(line + " : 無効な文字です " + yytext());
                    }
                    break;
                case 28:
                    {
                        System.String s = yytext().TrimEnd(new [] { 'f' });
                        yylval = s + "0";
                        return 258;
                    }
                case 35:
                    {
                        return 278;
                    }
                case 5:
                    {
                        yylval = yytext();
                        return 262;
                    }
                case 12:
                    {
                        yybegin(YYINITIAL);
                        yypushback(1);
                    }
                    break;
                case 31:
                    {
                        return 281;
                    }
                case 16:
                    {
                        yylval += yytext();
                    }
                    break;
                case 7:
                    {
                        return yytext()[0];
                    }
                case 3:
                    {
                        line++;
                        return '\n';
                    }
                case 37:
                    {
                        return 276;
                    }
                case 22:
                    {
                        return 267;
                    }
                case 6:
                    {
                        yylval = yytext();
                        return 259;
                    }
                case 29:
                    {
                        return 284;
                    }
                case 33:
                    {
                        yylval = yytext();
                        return 260;
                    }
                case 10:
                    {
                        yybegin(MESSAGE);
                    }
                    break;
                case 34:
                    {
                        yylval = yytext();
                        return 260;
                    }
                case 2:
                    {
                        print(line + "" + yytext());
                    }
                    break;
                case 4:
                    {
                    }
                    break;
                case 20:
                    {
                        yybegin(COMMENT);
                    }
                    break;
                case 14:
                    {
                    }
                    break;
                case 24:
                    {
                        return 269;
                    }
                case 19:
                    {
                        yylval = yytext();
                        return 257;
                    }
                case 8:
                    {
                        return 285;
                    }
                case 23:
                    {
                        return 268;
                    }
                case 38:
                    {
                        return 282;
                    }
                case 17:
                    {
                        print(line + "" + yytext());
                    }
                    break;
                case 32:
                    {
                        return 277;
                    }
                case 27:
                    {
                        return 280;
                    }
                case 1:
                    {
                        System.String s = yytext();
                        line += getLineCount(s);
                        s = s.Replace("\r", System.String.Empty);
                        s = s.Replace("\t", "    ");
                        yylval = s;
                        return 263;
                    }
                case 30:
                    {
                        return 283;
                    }
                case 21:
                    {
                        return 266;
                    }
                case 25:
                    {
                        return 270;
                    }
                case 18:
                    {
                        yybegin(YYINITIAL);
                        return 261;
                    }
                case 26:
                    {
                        return 271;
                    }
                default:
                    {
                        if (zzInput == YYEOF && zzStartRead == zzCurrentPos)
                        {
                            zzAtEOF = true;
                            zzDoEOF();
                            switch (zzLexicalState)
                            {
                            case YYINITIAL:
                                {
                                    return 0;
                                }
                            default:
                                {
                                    return null;
                                }
                            }
                        }
                        else
                        {
                            zzScanError(ZZ_NO_MATCH);
                        }
                    }
                    break;
                }
            }
        }


        /// <summary> Unpacks the split, compressed DFA action table.
        /// 
        /// </summary>
        /// <returns> the unpacked action table
        /// </returns>
        private static int[] zzUnpackAction()
        {
            int[] result = new int[89];
            int offset = 0;
            offset = zzUnpackAction(ZZ_ACTION_PACKED_0, offset, result);
            return result;
        }

        /// <summary> Unpacks the compressed DFA action table.
        /// 
        /// </summary>
        /// <param name="packed">the packed action table
        /// </param>
        /// <param name="offset">the offset of the first unpacked value in <tt>result</tt>
        /// </param>
        /// <param name="result">the unpacked action table
        /// </param>
        ///<returns>
        /// the index of the last filled entry in <tt>result</tt>
        /// </returns>
        private static int zzUnpackAction(ushort[] packed, int offset, int[] result)
        {
            int i = 0;
            /* index in packed string  */
            int j = offset;
            /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l)
            {
                int count = packed[i++];
                int value_Renamed = packed[i++];
                do
                    result[j++] = value_Renamed;
                while (--count > 0);
            }

            return j;
        }


        /// <summary> Unpacks the compressed row map.
        /// 
        /// </summary>
        /// <returns> the unpacked row map
        /// </returns>
        private static int[] zzUnpackRowMap()
        {
            int[] result = new int[89];
            int offset = 0;
            offset = zzUnpackRowMap(ZZ_ROWMAP_PACKED_0, offset, result);
            return result;
        }

        /// <summary> Unpacks the compressed row map.
        /// 
        /// </summary>
        /// <param name="packed">the packed row map
        /// </param>
        /// <param name="offset">the offset of the first unpacked value in <tt>result</tt>
        /// </param>
        /// <param name="result">the unpacked row map
        /// </param>
        ///<returns>
        /// the index of the last filled entry in <tt>result</tt>
        /// </returns>
        private static int zzUnpackRowMap(ushort[] packed, int offset, int[] result)
        {
            int i = 0;
            /* index in packed string  */
            int j = offset;
            /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l)
            {
                int high = packed[i++] << 16;
                result[j++] = high | packed[i++];
            }

            return j;
        }


        /// <summary> Unpacks the compressed DFA transition table.
        /// 
        /// </summary>
        /// <returns> the unpacked transition table
        /// </returns>
        private static int[] zzUnpackTrans()
        {
            int[] result = new int[2223];
            int offset = 0;
            offset = zzUnpackTrans(ZZ_TRANS_PACKED_0, offset, result);
            return result;
        }

        /// <summary> Unpacks the compressed DFA transition table.
        /// 
        /// </summary>
        /// <param name="packed">the packed transition table
        /// </param>
        /// <param name="offset">the offset of the first unpacked value in <tt>result</tt>
        /// </param>
        /// <param name="result">the unpacked transition table
        /// </param>
        ///<returns>
        /// the index of the last filled entry in <tt>result</tt>
        /// </returns>
        private static int zzUnpackTrans(ushort[] packed, int offset, int[] result)
        {
            int i = 0;
            /* index in packed string  */
            int j = offset;
            /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l)
            {
                int count = packed[i++];
                int value_Renamed = packed[i++];
                value_Renamed--;
                do
                    result[j++] = value_Renamed;
                while (--count > 0);
            }

            return j;
        }


        /// <summary> Unpacks the split, compressed DFA attribute table.
        /// 
        /// </summary>
        /// <returns> the unpacked attribute table
        /// </returns>
        private static int[] zzUnpackAttribute()
        {
            int[] result = new int[89];
            int offset = 0;
            offset = zzUnpackAttribute(ZZ_ATTRIBUTE_PACKED_0, offset, result);
            return result;
        }

        /// <summary> Unpacks the compressed DFA attribute table.
        /// 
        /// </summary>
        /// <param name="packed">the packed attribute table
        /// </param>
        /// <param name="offset">the offset of the first unpacked value in <tt>result</tt>
        /// </param>
        /// <param name="result">the unpacked attribute table
        /// </param>
        ///<returns>
        /// the index of the last filled entry in <tt>result</tt>
        /// </returns>
        private static int zzUnpackAttribute(ushort[] packed, int offset, int[] result)
        {
            int i = 0;
            /* index in packed string  */
            int j = offset;
            /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l)
            {
                int count = packed[i++];
                int value_Renamed = packed[i++];
                do
                    result[j++] = value_Renamed;
                while (--count > 0);
            }

            return j;
        }
        private const int ZZ_UNKNOWN_ERROR = 0;
        private const int ZZ_NO_MATCH = 1;
        private const int ZZ_PUSHBACK_2BIG = 2;

        /// <summary> Creates a new scanner
        /// There is also a stream version of this constructor.
        /// 
        /// </summary>
        /// <param name="in">  the reader to read input from.
        /// </param>
        internal Lexer(System.IO.TextReader @in)
        {
            zzReader = @in;
        }

        /// <summary> Creates a new scanner.
        /// There is also a reader version of this constructor.
        /// 
        /// </summary>
        /// <param name="in">  the stream to read input from.
        /// </param>
        internal Lexer(System.IO.Stream @in) : this(new System.IO.StreamReader(@in))
        {
        }
        public static readonly bool ZZ_SPURIOUS_WARNINGS_SUCK = true;

        private static int line = 1;
    }
}
