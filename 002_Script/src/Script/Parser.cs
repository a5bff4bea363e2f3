using System;
using System.IO;
using System.Xml;

namespace Script
{
	/// <summary>
	/// The script parser. The Lexer hands each token's semantic value to it through Yylval.
	/// process turns a script into the XmlDocument the Interpreter walks:
	/// &lt;script&gt;&lt;file&gt;statements&lt;/file&gt;&lt;/script&gt;, one statement a line.
	///   x = expr             assign id="x"
	///   if expr statement    if (condition, statement); else statement follows on the same line or the next
	///   goto name / gosub name / exitsub / return [expr] / import name
	///   :name or name:       label id="name"
	///   def name(a, b) ... end   function id="prefix:name" (identifire list, body)
	///   { text }             message id = the key Messages.add gives the text
	/// Expressions: || &amp;&amp; == != &lt; &gt; &lt;= &gt;= + - &amp; . (join) * / % unary -, ( ),
	/// numbers, strings, true/false, variables and calls name(...) or prefix:name(...).
	/// Every element carries the prefix and line attributes the Interpreter reports errors with.
	/// </summary>
	internal partial class Parser
	{
		private const int NUMBER = 257, FLOAT = 258, INTEGER = 259, BOOLEAN = 260, STRING = 261, IDENTIFIER = 262;
		private const int MESSAGE = 263, IMPORT = 264, OR = 266, AND = 267, EQ = 268, NE = 269, GE = 270, LE = 271;
		private const int RETURN = 276, GOTO = 277, GOSUB = 278, IF = 280, ELSE = 281, EXITSUB = 282, DEF = 283, END = 284, COLON = 285;

		private Lexer lexer_;
		private Messages messages_;
		private string prefix_;
		private int line_;
		private int token_;
		private object value_;
		/// <summary>
		/// A value of -1 means no token is held back by peek.
		/// </summary>
		private int peekToken_ = -1;
		private object peekValue_;

		public object Yylval { get; set; }

		public string ErrorMessage { get; private set; }

		public XmlDocument XmlDoc { get; private set; }

		public bool process(string prefix, TextReader reader, Messages messages)
		{
			prefix_ = prefix;
			messages_ = messages;
			// The lexer gets this parser as Token so that it can set Yylval. next reads Yylval
			// right after yylex.
			lexer_ = new Lexer(reader) { Token = this };
			peekToken_ = -1;
			ErrorMessage = string.Empty;
			XmlDoc = new XmlDocument();
			try {
				// Elements created before the first statement are tagged with the line where the
				// script starts.
				line_ = Lexer.Line;
				XmlElement file = create("file");
				XmlDoc.AppendChild(XmlDoc.CreateElement("script")).AppendChild(file);
				// This primes token_. Every parse method expects the current token to be loaded
				// already.
				next();
				statements(file, 0);
				return true;
			} catch (Exception e) {
				ErrorMessage = "syntax error: " + e.Message + " file = " + prefix_ + " line = " + line_;
				return false;
			}
		}

		private void next()
		{
			// A token held back by peek is served before the lexer is asked again.
			if (peekToken_ >= 0) {
				token_ = peekToken_;
				value_ = peekValue_;
				peekToken_ = -1;
				return;
			}
			Yytoken t = lexer_.yylex();
			if (t == null) {
				throw new Exception("unexpected end of file");
			}
			token_ = t;
			value_ = Yylval;
		}

		private int peek()
		{
			// Only one token of lookahead exists. A second peek before next returns the same
			// token, and token_ and value_ are restored.
			if (peekToken_ < 0) {
				int token = token_;
				object value = value_;
				next();
				peekToken_ = token_;
				peekValue_ = value_;
				token_ = token;
				value_ = value;
			}
			return peekToken_;
		}

		private void expect(int token)
		{
			if (token_ != token) {
				// Only single-character tokens give a readable name here. A named token code would
				// print as the char of its number.
				throw new Exception((token == '\n' ? "end of line" : "'" + (char)token + "'") + " expected before " + describe());
			}
			next();
		}

		private string describe()
		{
			if (token_ == 0) {
				return "end of file";
			}
			if (token_ < 256) {
				return token_ == '\n' ? "end of line" : "'" + (char)token_ + "'";
			}
			// Literals and names (codes up to IDENTIFIER) show their text. Keywords and operators
			// show their number.
			return value_ != null && token_ <= IDENTIFIER ? "'" + value_ + "'" : "token " + token_;
		}

		private string identifier()
		{
			if (token_ != IDENTIFIER) {
				throw new Exception("name expected before " + describe());
			}
			string name = (string)value_;
			next();
			return name;
		}

		private XmlElement create(string name)
		{
			XmlElement e = XmlDoc.CreateElement(name);
			e.SetAttribute("prefix", prefix_);
			e.SetAttribute("line", line_.ToString());
			return e;
		}

		private XmlElement create(string name, string text)
		{
			XmlElement e = create(name);
			e.InnerText = text;
			return e;
		}

		// statements up to the terminator token (0 = end of file, END = end of a def)
		private void statements(XmlElement parent, int terminator)
		{
			while (token_ != terminator) {
				if (token_ == '\n') {
					next();
					continue;
				}
				XmlElement s = statement();
				parent.AppendChild(s);
				// When else follows on the same line, no newline is expected, and the else becomes
				// the next sibling statement. An else on a later line is reached the same way,
				// after blank newlines are skipped.
				if (s.Name == "if" && token_ == ELSE) {
					continue;
				}
				// The last statement before the terminator needs no trailing newline.
				if (token_ != terminator) {
					expect('\n');
				}
			}
		}

		private XmlElement statement()
		{
			// a message token has already moved the lexer's line past its own newlines
			line_ = Lexer.Line - (token_ == MESSAGE ? ((string)value_).Split('\n').Length - 1 : 0);
			XmlElement e;
			switch (token_) {
			case IF:
				next();
				e = create("if");
				e.AppendChild(expression());
				e.AppendChild(statement());
				return e;
			case ELSE:
				next();
				e = create("else");
				e.AppendChild(statement());
				return e;
			case GOTO:
			case GOSUB:
				e = create(token_ == GOTO ? "goto" : "gosub");
				next();
				e.AppendChild(create("id", identifier()));
				return e;
			case EXITSUB:
				next();
				return create("exitsub");
			case RETURN:
				next();
				e = create("return");
				if (token_ != '\n' && token_ != 0 && token_ != END) {
					e.AppendChild(expression());
				}
				return e;
			case IMPORT:
				next();
				e = create("import");
				if (token_ == STRING) {
					e.SetAttribute("id", (string)value_);
					next();
				} else {
					e.SetAttribute("id", identifier());
				}
				return e;
			case COLON:
				next();
				e = create("label");
				e.SetAttribute("id", identifier());
				return e;
			case DEF:
				return function();
			case IDENTIFIER:
				// One token of lookahead separates "x = ..." from an expression that starts with a
				// name.
				if (peek() == '=') {
					e = create("assign");
					e.SetAttribute("id", identifier());
					next();
					e.AppendChild(expression());
					return e;
				}
				// "name:" is a label unless another name follows. "p:f(...)" or "p:v" is parsed as
				// a prefixed call or variable, and the rest of the line is then parsed as an
				// expression.
				if (peek() == COLON) {
					string name = identifier();
					next();
					if (token_ != IDENTIFIER) {
						e = create("label");
						e.SetAttribute("id", name);
						return e;
					}
					return binary(0, callOrVariable(name + ":" + identifier()));
				}
				return expression();
			default:
				return expression();
			}
		}

		private XmlElement function()
		{
			next();
			XmlElement e = create("function");
			// Functions are stored as prefix:name. Code in another prefix must call them with that
			// prefix.
			e.SetAttribute("id", prefix_ + ":" + identifier());
			XmlElement args = (XmlElement)e.AppendChild(create("args"));
			if (token_ == '(') {
				next();
				while (token_ != ')') {
					if (args.HasChildNodes) {
						expect(',');
					}
					args.AppendChild(create("identifire", identifier()));
				}
				next();
			}
			XmlElement body = (XmlElement)e.AppendChild(create("body"));
			// The body runs until END. An end of file first throws "unexpected end of file" from
			// next.
			statements(body, END);
			// This consumes END.
			next();
			return e;
		}

		private XmlElement expression()
		{
			return binary(0, unary());
		}

		// binary operators by precedence, lowest first
		private static int precedence(int token, out string name)
		{
			switch (token) {
			case OR: name = "logor"; return 1;
			case AND: name = "logand"; return 2;
			case EQ: name = "eq"; return 3;
			case NE: name = "ne"; return 3;
			case '<': name = "ll"; return 4;
			case '>': name = "gl"; return 4;
			case LE: name = "le"; return 4;
			case GE: name = "ge"; return 4;
			case '+': name = "add"; return 5;
			case '-': name = "sub"; return 5;
			case '&': name = "join"; return 5;
			case '.': name = "join"; return 5;
			case '*': name = "mul"; return 6;
			case '/': name = "div"; return 6;
			case '%': name = "mod"; return 6;
			default: name = null; return -1;
			}
		}

		private XmlElement binary(int level, XmlElement lhs)
		{
			string name, nextName;
			int prec = precedence(token_, out name);
			// Precedence climbing. precedence returns -1 for any non-operator token, which ends
			// the loop. Operators of equal level group left: 1 - 2 - 3 gives sub(sub(1, 2), 3).
			while (prec >= level) {
				next();
				XmlElement rhs = unary();
				// A tighter operator on the right binds first: 1 + 2 * 3 gives add(1, mul(2, 3)).
				while (precedence(token_, out nextName) > prec) {
					rhs = binary(prec + 1, rhs);
				}
				XmlElement e = create(name);
				e.AppendChild(lhs);
				e.AppendChild(rhs);
				lhs = e;
				prec = precedence(token_, out name);
			}
			return lhs;
		}

		private XmlElement unary()
		{
			XmlElement e;
			switch (token_) {
			case '-':
				next();
				e = create("neg");
				e.AppendChild(unary());
				return e;
			case '(':
				next();
				e = expression();
				expect(')');
				return e;
			case NUMBER:
			case FLOAT:
			case INTEGER:
			case BOOLEAN:
			case STRING:
				string[] names = { "number", "float", "integer", "boolean", "string" };
				// The lookup depends on NUMBER..STRING being 257..261 in this order, matching the
				// names array.
				e = create(names[token_ - NUMBER], (string)value_);
				next();
				return e;
			case MESSAGE:
				// characters the lexer drops (e.g. '\r') split one message into several tokens
				string text = string.Empty;
				while (token_ == MESSAGE) {
					text += (string)value_;
					next();
				}
				e = create("message");
				// The message body is stored in messages_. The element keeps only the id add
				// returns.
				e.SetAttribute("id", messages_.add(prefix_, text));
				return e;
			case IDENTIFIER:
				string name = identifier();
				if (token_ == COLON) {
					next();
					name += ":" + identifier();
				}
				return callOrVariable(name);
			default:
				throw new Exception("unexpected " + describe());
			}
		}

		private XmlElement callOrVariable(string name)
		{
			if (token_ != '(') {
				return create("var", name);
			}
			next();
			XmlElement e = create("call");
			e.SetAttribute("id", name);
			XmlElement args = (XmlElement)e.AppendChild(create("args"));
			while (token_ != ')') {
				if (args.HasChildNodes) {
					expect(',');
				}
				args.AppendChild(expression());
			}
			next();
			return e;
		}
	}
}
