/*
 * Reads a C# source file as UTF-8 and rewrites each verbatim string literal so that its line
 * breaks become spaces, runs of spaces shrink to one and both ends are trimmed; all other text,
 * normal strings and char literals included, is copied unchanged. A small tokenizer sorts
 * characters into classes and merges runs into tokens, and parseBlock walks those tokens into the
 * shared output builder, handing verbatim strings to parseString. Execute runs one pass and
 * returns the result, or null after a parse error, which is printed and stored in LastError or
 * thrown when ThrowException is set.
 */
using System;
using System.IO;
using System.Text;

namespace SELTARIX.Locale
{
	public class SourceFileCondenser
	{
		/// <summary>
		/// When true, setLastError throws before printing anything, and LastError is not updated.
		/// </summary>
		public bool ThrowException { get; set; }
		public bool NoTx { get; set; }



		/// <summary>
		/// Receives the rewritten code; parseSourceCode replaces it at the start of each pass and
		/// Execute reads it afterwards.
		/// </summary>
		protected StringBuilder output;




		protected string lastError = "";



		protected string filename = "";





		public SourceFileCondenser(string filename)
		{
			this.filename = filename;
			this.ThrowException = false;
		}



		public string LastError
		{
			get
			{
				return this.lastError;
			}
		}


		public string Filename
		{
			get
			{
				return this.filename;
			}
		}





		/// <summary>
		/// Case-insensitive match against six member names, so "tooltiptext" matches ToolTipText;
		/// derived classes can override the set.
		/// </summary>
		protected virtual bool memberIsLocalizable(string member)
		{
			return String.Compare(member, "Name", true) == 0 ||
				String.Compare(member, "Text", true) == 0 ||
				String.Compare(member, "Title", true) == 0 ||
				String.Compare(member, "Subtitle", true) == 0 ||
				String.Compare(member, "ToolTipText", true) == 0 ||
				String.Compare(member, "Hint", true) == 0;
		}







		protected virtual void setLastError(string text, string code, int pos)
		{
			if (this.ThrowException)
				throw new Exception(text);

			Console.WriteLine("Error in " + filename);
			Console.WriteLine("Text:   " + text);

			// The source excerpt starts up to 20 characters before pos and is at most 40 long, so
			// at pos 5 it shows characters 0 to 39 and the caret sits under pos.
			int start = Math.Max(0, pos - 20);
			Console.WriteLine("Source: " + code.Substring(start, Math.Min(40, code.Length - start)));

			string s = "";
			for (int i = start; i < pos; i++) s += " ";
			Console.WriteLine("        " + s + "^");

			this.lastError = text;
		}




		/// <summary>
		/// Only the space character counts as Spaces, so a tab falls into Others, and '_' is a
		/// class of its own, so "my_var" splits into "my", "_" and "var".
		/// </summary>
		protected virtual TokenType getCharType(char c)
		{
			if (c == ' ') return TokenType.Spaces;
			if (Char.IsLetterOrDigit(c)) return TokenType.LetterOrDigit;
			if (c == '(') return TokenType.OpenBracket;
			if (c == ')') return TokenType.ClosingBracket;
			if (c == '[') return TokenType.OpenSquareBracket;
			if (c == ']') return TokenType.ClosingSquareBracket;
			if (c == '{') return TokenType.OpenBlock;
			if (c == '}') return TokenType.ClosingBlock;
			if (c == '.') return TokenType.Point;
			if (c == '/') return TokenType.SlashOrStar;
			if (c == '*') return TokenType.SlashOrStar;
			if (c == '"') return TokenType.QuotationMarks;
			if (c == ';') return TokenType.Semicolon;
			if (c == '&') return TokenType.Ampersand;
			if (c == '#') return TokenType.Sharp;
			if (c == '+') return TokenType.Plus;
			if (c == '-') return TokenType.Minus;
			if (c == ',') return TokenType.Comma;
			if (c == '=') return TokenType.Equal;
			if (c == '_') return TokenType.Underscore;
			if (c == '\\') return TokenType.Backslash;
			if (c == '\'') return TokenType.Apostrophe;
			if (c == '<') return TokenType.Smaller;
			if (c == ':') return TokenType.Colon;
			if (c == '>') return TokenType.Larger;
			if (c == '@') return TokenType.At;
			if (c == '%') return TokenType.Percent;
			if (c == '\r') return TokenType.EndOfLine;
			if (c == '\n') return TokenType.EndOfLine;


			return TokenType.Others;
		}



		protected virtual bool isOneCharToken(TokenType type)
		{
			switch (type)
			{
				case TokenType.Spaces:
				case TokenType.SlashOrStar: return false;
			}

			return type != TokenType.LetterOrDigit;
		}



		protected virtual Token getNextToken(string code, ref int pos)
		{
			return getNextToken(code, ref pos, false);
		}



		/// <summary>
		/// Returns the token starting at pos and moves pos past it, so at "abc12 (" it returns
		/// "abc12" and leaves pos on the space. oneChar limits the token to one character; past the
		/// end it returns EndOfString and pos stays put.
		/// </summary>
		protected virtual Token getNextToken(string code, ref int pos, bool oneChar)
		{
			Token token = new Token();

			if (pos < code.Length)
			{
				token.pos = pos;
				token.length = 1;
				token.type = getCharType(code[pos]);

				StringBuilder buffer = new StringBuilder(Convert.ToString(code[pos]));
				pos++;

				if (!isOneCharToken(token.type) && !oneChar)
				while (pos < code.Length && getCharType(code[pos]) == token.type)
				{
					buffer.Append(code[pos]);
					token.length++;
					pos++;
				}

				token.s = buffer.ToString();
			}
			else
			{
				token.type = TokenType.EndOfString;
			}

			return token;
		}







		/// <summary>
		/// Skips spaces and line breaks and leaves pos after the first other token, or returns
		/// EndOfString at the end of the code.
		/// </summary>
		protected virtual Token getNextNonSpacesToken(string code, ref int pos)
		{
			Token token = getNextToken(code, ref pos);

			while (token.type == TokenType.Spaces ||
				token.type == TokenType.EndOfLine)
			{
				token = getNextToken(code, ref pos);
			}

			return token;
		}



		/// <summary>
		/// Reads from a copy of pos, so the caller's position does not move.
		/// </summary>
		protected virtual Token peekNextToken(string code, int pos)
		{
			int pos2 = pos;
			return getNextToken(code, ref pos2);
		}


		protected virtual Token peekNextNonSpacesToken(string code, int pos)
		{
			int pos2 = pos;
			return getNextNonSpacesToken(code, ref pos2);
		}





		/// <summary>
		/// The EndOfLine token that stops the loop is consumed but not included, and for "\r\n"
		/// only the "\r" is consumed.
		/// </summary>
		protected virtual string getNextTextToEndOfLine(string code, ref int pos)
		{
			StringBuilder builder = new StringBuilder();

			Token token = getNextToken(code, ref pos);

			while (token.type != TokenType.EndOfString
				&& token.type != TokenType.EndOfLine)
			{
				builder.Append(token.s);
				token = getNextToken(code, ref pos);
			}

			return builder.ToString();
		}







		/// <summary>
		/// One token is consumed whether it matches or not, and a reported error points just after
		/// it.
		/// </summary>
		protected virtual bool isNextToken(string code, ref int pos, TokenType type, bool setError)
		{
			bool res = getNextToken(code, ref pos).type == type;
			if (!res && setError) setLastError("other token expected", code, pos);
			return res;
		}



		protected virtual bool isNextNonSpacesToken(string code, ref int pos, TokenType type, bool setError)
		{
			bool res = getNextNonSpacesToken(code, ref pos).type == type;
			if (!res && setError) setLastError("other token expected", code, pos);
			return res;
		}



		protected virtual bool jumpOverNextToken(string code, ref int pos, TokenType type, bool setError)
		{
			return isNextToken(code, ref pos, type, setError);
		}




		/// <summary>
		/// An error is reported only when the token is not a word; a different word returns false
		/// with no error.
		/// </summary>
		protected virtual bool isNextTokenLetterOrDigit(
			string code,
			ref int pos,
			string text,
			bool setError)
		{
			Token token = getNextToken(code, ref pos);

			if (token.type != TokenType.LetterOrDigit)
			{
				if (setError) setLastError(text + " expected", code, pos);
				return false;
			}

			return token.IsEqual(text);
		}



		protected virtual bool isNextNonSpacesTokenLetterOrDigit(
			string code,
			ref int pos,
			string text,
			bool setError)
		{
			Token token = getNextNonSpacesToken(code, ref pos);

			if (token.type != TokenType.LetterOrDigit)
			{
				if (setError) setLastError(text + " expected", code, pos);
				return false;
			}

			return token.IsEqual(text);
		}



		/// <summary>
		/// Succeeds when the word equals any entry; the error message joins the entries, so
		/// {"get","set"} gives "get, set expected".
		/// </summary>
		protected virtual bool isNextTokenLetterOrDigit(
			string code,
			ref int pos,
			string[] texts,
			bool setError)
		{
			Token token = getNextToken(code, ref pos);

			if (token.type != TokenType.LetterOrDigit)
			{
				if (setError)
				{
					string text = string.Empty;
					foreach (string s in texts)
					{
						if (text.Length > 0) text += ", ";
						text += s;
					}

					setLastError(text + " expected", code, pos);
				}

				return false;
			}

			foreach (string s in texts)
			{
				if (token.IsEqual(s)) return true;
			}

			return false;
		}



		protected virtual bool isNextNonSpacesTokenLetterOrDigit(
			string code,
			ref int pos,
			string[] texts,
			bool setError)
		{
			Token token = getNextNonSpacesToken(code, ref pos);

			if (token.type != TokenType.LetterOrDigit)
			{
				if (setError)
				{
					string text = string.Empty;
					foreach (string s in texts)
					{
						if (text.Length > 0) text += ", ";
						text += s;
					}

					setLastError(text + " expected", code, pos);
				}

				return false;
			}

			foreach (string s in texts)
			{
				if (token.IsEqual(s)) return true;
			}

			return false;
		}





		/// <summary>
		/// Reads tokens until one of the given type appears; pos then sits before it, or after it
		/// when include is set. Reaching the end of the code, or endToken when it differs from
		/// type, returns false.
		/// </summary>
		protected virtual bool jumpToNextToken(
			string code,
			ref int pos,
			TokenType type,
			TokenType endToken,
			bool include,
			bool setError)
		{
			int pos2 = pos;

			Token token = getNextToken(code, ref pos2);
			while (token.type != type)
			{
				pos = pos2;
				token = getNextToken(code, ref pos2);
				if (include) pos = pos2;

				if (token.type == TokenType.EndOfString)
				{
					if (setError) setLastError("Unexpected end of string", code, pos);
					return false;
				}

				if (token.type == endToken
					&& endToken != type)
				{
					if (setError) setLastError("Missing token", code, pos);
					return false;
				}
			}

			return true;
		}







		/// <summary>
		/// Consumes everything up to and including the next line-break character, or up to the end.
		/// </summary>
		protected virtual void jumpEndOfLine(string code, ref int pos)
		{
			Token token = getNextToken(code, ref pos);
			while (
				token.type != TokenType.EndOfLine
				&& token.type != TokenType.EndOfString)
			{
				token = getNextToken(code, ref pos);
			}
		}







		/// <summary>
		/// Reads a string body after the opening quote was consumed, consumes the closing quote and
		/// returns the text without it in s. With escaping, \", \n and \t append a quote, newline
		/// or tab; without it, backslashes stay as written. The end of code right away gives false
		/// without an error; reaching it later reports "String not closed".
		/// </summary>
		protected virtual bool parseString(
			ParseContext parseContext,
			string code,
			ref int pos,
			out string s,
			bool escaping,
			bool setError)
		{
			s = "";
			Token token = getNextToken(code, ref pos);

			if (token.type == TokenType.EndOfString) return false;

			StringBuilder buffer = new StringBuilder();

			while (token.type != TokenType.QuotationMarks)
			{
				switch (token.type)
				{
					case TokenType.QuotationMarks:

						int pos2 = pos;

						switch (getNextNonSpacesToken(code, ref pos2).type)
						{
							case TokenType.Plus:
								if (getNextNonSpacesToken(code, ref pos2).type == TokenType.QuotationMarks)
								{
									pos = pos2;
									token = getNextToken(code, ref pos);
								}
								break;

							case TokenType.QuotationMarks:
								buffer.Append('\"');
								token = getNextToken(code, ref pos);
								token = getNextToken(code, ref pos);
								break;
						}

						break;

					case TokenType.EndOfString:

						if (setError) setLastError("String not closed", code, pos);
						return false;

					case TokenType.Backslash:

						if (escaping)
						{
							token = getNextToken(code, ref pos, true);

							if (token.type == TokenType.QuotationMarks)
							{
								buffer.Append('\"');
								token.Clear();
							}

							if (token.IsEqual("n"))
							{
								buffer.Append('\n');
								token.Clear();
							}

							if (token.IsEqual("t"))
							{
								buffer.Append('\t');
								token.Clear();
							}
						}

						break;
					// A "--" inside the string skips the rest of that line and any following line
					// breaks, so that text never reaches the result; a closing quote on that line
					// still ends the string, while a doubled or escaped quote is skipped with the text.
					case TokenType.Minus:
					{
						if (peekNextToken(code, pos).type == TokenType.Minus)
						{
							token = getNextToken(code, ref pos);
							while (token.type != TokenType.EndOfLine && token.type != TokenType.EndOfString)
							{
								if (token.type == TokenType.QuotationMarks)
								{
									if (escaping || peekNextToken(code, pos).type != TokenType.QuotationMarks) break;
									getNextToken(code, ref pos);
								}
								else if (escaping && token.type == TokenType.Backslash) getNextToken(code, ref pos, true);
								token = getNextToken(code, ref pos);
							}

							while (token.type == TokenType.EndOfLine)
							{
								token = getNextToken(code, ref pos);
							}

							continue;
						}
					}
					break;
				}

				if (token.s != "") buffer.Append(token.s);

				token = getNextToken(code, ref pos);

				// In a verbatim body two adjacent quotes are one literal quote; both are kept, so
				// @"a""b" yields a""b and can be written back between quotes unchanged.
				if (
					token.type == TokenType.QuotationMarks
					&& escaping == false
					&& peekNextToken(code, pos).type == TokenType.QuotationMarks)
				{
					buffer.Append(token.s);
					token = getNextToken(code, ref pos);
					buffer.Append(token.s);
					token = getNextToken(code, ref pos);
				}
			}

			s = buffer.ToString();

			return true;
		}






		protected virtual bool parseBlock(
			ParseContext parseContext, string code, ref int pos, TokenType endToken)
		{
			Token token = getNextToken(code, ref pos);

			while (token.type != endToken)
			{
				if (token.type == TokenType.At)
				{
					if (peekNextToken(code, pos).type == TokenType.QuotationMarks)
					{
						output.Append(token.s);
						token = getNextToken(code, ref pos);
						output.Append(token.s);

						string s = "";

						// A failure ends the whole pass; output keeps only what was copied so far,
						// and Execute returns null.
						if (!parseString(parseContext, code, ref pos, out s, false, true))
						{
							return false;
						}

						// CRLF and Environment.NewLine pairs become spaces; a lone "\r" in a
						// file with other line endings stays in the text.
						s = s.Replace("\r\n", " ").Replace(Environment.NewLine, " ");
						// For "  Hello\r\n   World " the line above gives "  Hello    World ",
						// this loop " Hello World ", and Trim "Hello World".
						while (s.Contains("  "))
						{
							s = s.Replace("  ", " ");
						}

						output.Append(s.Trim());
						output.Append("\"");
					}
					else
					{
						output.Append(token.s);
					}
				}
				else if (token.type == TokenType.QuotationMarks || token.type == TokenType.Apostrophe)
				{
					// A normal string or char is copied as it is, up to its closing mark, so an @
					// inside it starts no verbatim string.
					TokenType close = token.type;
					output.Append(token.s);
					do
					{
						token = getNextToken(code, ref pos, true);
						output.Append(token.s);
						// An escaped character is copied at once, so \" or \' does not end the
						// literal; a line break also stops the copying.
						if (token.type == TokenType.Backslash) output.Append(getNextToken(code, ref pos, true).s);
					}
					while (token.type != close && token.type != TokenType.EndOfString && token.type != TokenType.EndOfLine);
				}
				else
				{
					output.Append(token.s);
				}

				token = getNextToken(code, ref pos);
			}

			return true;
		}






		protected virtual bool parseSourceCode(string code)
		{
			// A fresh buffer sized to the input; the whole code is parsed as one block that ends
			// only at EndOfString.
			this.output = new StringBuilder(code.Length);
			int pos = 0;
			ParseContext parseContext = new ParseContext(pos);

			return parseBlock(parseContext, code, ref pos, TokenType.EndOfString);
		}



		protected virtual bool parseFile(string filename)
		{
			using (StreamReader streamReader = new StreamReader(filename, System.Text.Encoding.UTF8))
			{
				bool res = parseSourceCode(streamReader.ReadToEnd());
				streamReader.Close();

				return res;
			}
		}



		public virtual string Execute()
		{
			// Each call rereads and reparses the file.
			if (!this.parseFile(this.filename))
			{
				return null;
			}

			return this.output.ToString();
		}
	}
}
