/*
 * Splits a source string into typed tokens on demand and provides the cursor-based helpers that
 * concrete parsers build on. Every reader takes the text and a ref int position and advances the
 * position past what it consumed. The peek variants work on a copy, so the caller's position does
 * not change. getCharType classifies each character, and getNextToken merges runs of the same
 * class for spaces, slashes, pipes and letters or digits. The higher helpers are all built from
 * those two calls: skipping blanks, matching keywords, jumping to a token, reading quoted strings
 * and chars, and collecting words. Errors go through setLastError, which either throws or keeps
 * the first message in lastError. ParserEx switches the default reader to one-character tokens,
 * and the helpers that call the two-argument reader inherit this through virtual dispatch.
 */
using System;
using System.Text;
using System.Linq;

namespace SELTARIX.Library.Tokens
{
    /// <summary>
    /// Base for token-level parsers. It keeps only the error state and the ThrowException switch;
    /// every read position lives in the caller's ref int.
    /// </summary>
    public abstract class Parser
    {
        #region Public
        public const int MaxLength = 358400;
        /// <summary>
        /// When true, setLastError throws at once instead of recording the error, so parsing stops
        /// at the first error rather than running on.
        /// </summary>
        public bool ThrowException { get; set; }
        /// <summary>
        /// Holds the first error recorded. Later calls to setLastError leave it unchanged while it
        /// is non-empty, and Tokenizer.Parse reads it to decide whether to throw.
        /// </summary>
        public string LastError
        {
            get { return lastError; }
        }
        public string Filename
        {
            get { return filename; }
        }
        #endregion

        #region Protected
        /// <summary>
        /// Reports a parse error at pos. With ThrowException, the exception message appends up to
        /// 20 characters of code starting at pos: text "x expected" at pos 3 of "ab;cdef" gives "x
        /// expected- 'cdef'". Otherwise only the first message is kept, so callers that check
        /// lastError after a step see the earliest failure.
        /// </summary>
        protected virtual void setLastError(string text, string code, int pos)
        {
            if (ThrowException)
            {
                throw new Exception(text + "- '" + code.Substring(pos, Math.Min(20, (code.Length - pos))) + "'");
            }
            int start = Math.Max(0, pos - 20);
            string point = "";
            for (int i = start; i < (pos - 1); i++)
            {
                point += " ";
            }
            if (string.IsNullOrEmpty(lastError))
            {
                lastError = text;
            }
        }
        /// <summary>
        /// Builds the message from the enum member name, e.g. Semicolon gives "Semicolon expected".
        /// </summary>
        protected virtual void setLastError(TokenType token, string code, int pos)
        {
            setLastError(token.ToString() + " expected", code, pos);
        }
        /// <summary>
        /// Classifies one character. The space check comes first, and the letter/digit check
        /// accepts any Unicode letter or digit. '_' is its own class, so "a_b" becomes three
        /// tokens. Characters not listed, including control characters other than tab, CR and LF,
        /// fall to Others.
        /// </summary>
        protected virtual TokenType getCharType(char c)
        {
            if (c == ' ') return TokenType.Spaces;
            if (Char.IsLetterOrDigit(c)) return TokenType.LetterOrDigit;
            if (c == '(') return TokenType.OpenBracket;
            if (c == ')') return TokenType.ClosingBracket;
            if (c == '[') return TokenType.OpenSquareBracket;
            if (c == '\t') return TokenType.Tab;
            if (c == ']') return TokenType.ClosingSquareBracket;
            if (c == '{') return TokenType.OpenBlock;
            if (c == '}') return TokenType.ClosingBlock;
            if (c == '.') return TokenType.Point;
            if (c == '/') return TokenType.Slash;
            if (c == '*') return TokenType.Star;
            if (c == '"') return TokenType.QuotationMarks;
            if (c == ';') return TokenType.Semicolon;
            if (c == '&') return TokenType.Ampersand;
            if (c == '?') return TokenType.Question;
            if (c == '~') return TokenType.Tilde;
            if (c == '|') return TokenType.Score;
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
            // Both CR and LF map to EndOfLine, and EndOfLine is a one-character class, so a "\r\n"
            // ending yields two EndOfLine tokens.
            if (c == '\r' || c == '\n') return TokenType.EndOfLine;

            return TokenType.Others;
        }
        /// <summary>
        /// Decides whether getNextToken stops after one character. Only runs of spaces, slashes,
        /// pipes and letters or digits are merged, so "///" is one Slash token while "((" is two
        /// OpenBracket tokens.
        /// </summary>
        protected virtual bool isOneCharToken(TokenType type)
        {
            switch (type)
            {
                case TokenType.Spaces: 
                case TokenType.Slash:
                case TokenType.Score: return false;
            }
            if (type == TokenType.LetterOrDigit) return false;
            return true;
        }
        /// <summary>
        /// Default reader, which merges runs as isOneCharToken allows. ParserEx overrides it to
        /// return one character, and every helper that calls this overload follows that choice.
        /// </summary>
        protected virtual Token getNextToken(string code, ref int pos)
        {
            return getNextToken(code, ref pos, false);
        }
        /// <summary>
        /// Moves the cursor back exactly one character, so it only undoes a token of length one.
        /// </summary>
        protected virtual void stripLastToken(string code, ref int pos)
        {
            pos = pos - 1;
        }
        /// <summary>
        /// Reads the token at pos and advances past it. For a merging class it keeps taking
        /// characters of the same class: "abc def" at 0 gives LetterOrDigit "abc" and leaves pos at
        /// 3. oneChar forces a single character even for merging classes. At or past the end it
        /// returns an EndOfString token without moving pos, so loops must test for EndOfString to
        /// stop.
        /// </summary>
        protected virtual Token getNextToken(string code, ref int pos, bool oneChar)
        {
            Token result = new Token();
            if (pos < code.Length)
            {
                result.pos = pos;
                result.length = 1;
                result.type = getCharType(code[pos]);
                // context holds the whole rest of the input from the token's start, not just the
                // token text.
                result.context = code.Substring(pos);
                StringBuilder b = new StringBuilder(Convert.ToString(code[pos]));
                pos++;
                if (!(isOneCharToken(result.type) || oneChar))
                {
                    while (pos < code.Length)
                    {
                        if (getCharType(code[pos]) == result.type)
                        {
                            b.Append(code[pos]);
                            result.length++;
                            pos++;
                        }
                        else break;
                    }
                }
                result.s = b.ToString();
            }
            else result.type = TokenType.EndOfString;
            return result;
        }
        /// <summary>
        /// Same read, but records an error when the type differs. The token is consumed either way,
        /// and the error position is after it.
        /// </summary>
        protected virtual Token getNextToken(string code, ref int pos, bool oneChar, TokenType type, bool setError)
        {
            Token result = getNextToken(code, ref pos, oneChar);
            if (result.type != type && setError) setLastError("other token expected", code, pos);
            return result;
        }
        /// <summary>
        /// Skips spaces and line breaks but not tabs, so a Tab token can be returned.
        /// </summary>
        protected virtual Token getNextNonSpacesToken(string code, ref int pos)
        {
            Token result = getNextToken(code, ref pos);
            while (result.type == TokenType.Spaces || result.type == TokenType.EndOfLine)
            {
                result = getNextToken(code, ref pos);
            }
            return result;
        }
        /// <summary>
        /// Look-ahead variant: works on a copy of pos and leaves the caller's cursor unchanged.
        /// </summary>
        protected virtual Token peekNextNonSpacesTokenGreedy(string code, int pos, TokenType tokenType)
        {
            int p = pos;
            return getNextNonSpacesTokenGreedy(code, ref p, tokenType);
        }
        /// <summary>
        /// After skipping blanks, joins on any following tokens of tokenType that touch the result,
        /// which matters for one-character classes. For "&lt;&lt;=" with Smaller it returns
        /// "&lt;&lt;" of length 2 and stops before "=". Only s and length grow; pos and context
        /// still describe the first piece.
        /// </summary>
        protected virtual Token getNextNonSpacesTokenGreedy(string code, ref int pos, TokenType tokenType)
        {
            Token result = getNextNonSpacesToken(code, ref pos);
            while (result.type == tokenType && peekNextToken(code, pos).type == tokenType)
            {
                var added = getNextToken(code, ref pos);
                result.length += added.length;
                result.s += added.s;
            }
            return result;
        }
        /// <summary>
        /// Same joining for whatever type the first non-blank token has, capped once the combined
        /// length reaches maxCount: "-----" with maxCount 3 returns "---". EndOfString is returned
        /// at once because it never advances pos and would otherwise match its own peek forever.
        /// </summary>
        protected virtual Token getNextNonSpacesTokenGreedy(string code, ref int pos, int maxCount = 100)
        {
            Token result = getNextNonSpacesToken(code, ref pos);
            var tType = result.type;
            if (tType == TokenType.EndOfString)
            {
                return result;
            }
            while (result.type == tType && peekNextToken(code, pos).type == tType)
            {
                var added = getNextToken(code, ref pos);
                result.length += added.length;
                result.s += added.s;
                if (result.length >= maxCount) {
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Reads one token on a copy of pos. Because it calls the overridable two-argument reader,
        /// under ParserEx it peeks a single character.
        /// </summary>
        protected virtual Token peekNextToken(string code, int pos)
        {
            int result = pos;
            return getNextToken(code, ref result);
        }
        /// <summary>
        /// Scans forward on a copy of pos and returns the first token of the wanted type on the
        /// current line. It returns null when a line break or the end comes first. Asking for
        /// EndOfLine or EndOfString returns that token itself.
        /// </summary>
        protected virtual Token findTokenInLine(string code, int pos, TokenType token)
        {
            int p = pos;
            Token nextToken = getNextToken(code, ref p);
            while (nextToken.type !=  token && nextToken.type != TokenType.EndOfLine && nextToken.type != TokenType.EndOfString)
            {
                nextToken = getNextToken(code, ref p);
            }
            return (nextToken.type != token) ? null : nextToken;
        }
        protected virtual Token peekNextNonSpacesToken(string code, int pos)
        {
            int result = pos;
            return getNextNonSpacesToken(code, ref result);
        }
        /// <summary>
        /// Joins the token texts up to the line break and consumes the break, which is not part of
        /// the result. With "\r\n" only the CR is consumed, leaving the LF as the next token.
        /// </summary>
        protected virtual string getNextTextToEndOfLine(string code, ref int pos)
        {
            StringBuilder result = new StringBuilder();
            Token nextToken = getNextToken(code, ref pos);
            while (nextToken.type != TokenType.EndOfString && nextToken.type != TokenType.EndOfLine)
            {
                result.Append(nextToken.s);
                nextToken = getNextToken(code, ref pos);
            }
            return result.ToString();
        }
        /// <summary>
        /// Consumes the next token whether or not it matches, so a false result still moves pos.
        /// </summary>
        protected virtual bool isNextToken(string code, ref int pos, TokenType type, bool setError)
        {
            bool result = (getNextToken(code, ref pos).type == type);
            if (!result && setError) setLastError("other token expected", code, pos);
            return result;
        }
        /// <summary>
        /// Requires both the type and the exact text, e.g. LetterOrDigit "if". The text is compared
        /// with string ==, so the match is case-sensitive.
        /// </summary>
        protected virtual bool isNextToken(string code, ref int pos, TokenType type, string s, bool setError)
        {
            Token t = getNextToken(code, ref pos);
            bool result = (t.type == type && t.s == s);
            if (!result && setError) setLastError("other token expected", code, pos);
            return result;
        }
        /// <summary>
        /// Blank-skipping form of the check; the blanks and the compared token are all consumed.
        /// </summary>
        protected virtual bool isNextNonSpacesToken(string code, ref int pos, TokenType type, bool setError)
        {
            bool result = (getNextNonSpacesToken(code, ref pos).type == type);
            if (!result && setError) setLastError("other token expected", code, pos);
            return result;
        }
        /// <summary>
        /// Same as isNextToken; the token is consumed even on a mismatch.
        /// </summary>
        protected virtual bool jumpOverNextToken(string code, ref int pos, TokenType type, bool setError)
        {
            return isNextToken(code, ref pos, type, setError);
        }
        /// <summary>
        /// Reports an error only when the token is not a word at all. A word that differs from text
        /// just returns false, with no error recorded.
        /// </summary>
        protected virtual bool isNextTokenLetterOrDigit(string code, ref int pos, string text, bool setError)
        {
            var t = getNextToken(code, ref pos);
            if (t.type != TokenType.LetterOrDigit)
            {
                if (setError) setLastError(text + " expected", code, pos);
                return false;
            }
            return t.IsEqual(text);
        }
        protected virtual bool isNextNonSpacesTokenLetterOrDigit(string code, ref int pos, string text, bool setError)
        {
            var t = getNextNonSpacesToken(code, ref pos);
            if (t.type != TokenType.LetterOrDigit)
            {
                if (setError) setLastError(text + " expected", code, pos);
                return false;
            }
            return t.IsEqual(text);
        }
        /// <summary>
        /// Accepts any of several words. On a non-word token the error lists the choices:
        /// {"public","private"} gives "public, private expected".
        /// </summary>
        protected virtual bool isNextTokenLetterOrDigit(string code, ref int pos, string[] texts, bool setError)
        {
            var t = getNextToken(code, ref pos);
            if (t.type != TokenType.LetterOrDigit)
            {
                if (setError)
                {
                    var text = string.Empty;
                    foreach (var item in texts)
                    {
                        if (text.Length > 0) text += ", ";
                        text += item;
                    }
                    setLastError(text + " expected", code, pos);
                }
                return false;
            }
            foreach (var item in texts)
            {
                if (t.IsEqual(item)) return true;
            }
            return false;
        }
        /// <summary>
        /// Same matching, after skipping spaces and line breaks.
        /// </summary>
        protected virtual bool isNextNonSpacesTokenLetterOrDigit(string code, ref int pos, string[] texts, bool setError)
        {
            var t = getNextNonSpacesToken(code, ref pos);
            if (t.type != TokenType.LetterOrDigit)
            {
                if (setError)
                {
                    var text = string.Empty;
                    foreach (var item in texts)
                    {
                        if (text.Length > 0) text += ", ";
                        text += item;
                    }
                    setLastError(text + " expected", code, pos);
                }
                return false;
            }
            foreach (var item in texts)
            {
                if (t.IsEqual(item)) return true;
            }
            return false;
        }
        /// <summary>
        /// Advances until a token of type is read. p runs one token ahead while pos trails it.
        /// Without include, pos ends at the start of the found token; with include, just past it.
        /// If the very first token already matches, pos does not move. Reaching the end fails. So
        /// does a token whose type has every bit of endToken set, when endToken differs from type,
        /// e.g. reaching a line break before a semicolon.
        /// </summary>
        protected virtual bool jumpToNextToken(string code, ref int pos, TokenType type, TokenType endToken, bool include, bool setError)
        {
            int p = pos;
            Token t = getNextToken(code, ref p);
            while (t.type != type)
            {
                pos = p;
                t = getNextToken(code, ref p);
                if (include) pos = p;
                if (t.type == TokenType.EndOfString)
                {
                    if (setError) setLastError("Unexpected end of string", code, pos);
                    return false;
                }
                if ((t.type & endToken) == endToken)
                {
                    if (endToken != type)
                    {
                        if (setError) setLastError("Missing token", code, pos);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Consumes everything through the next line break, or to the end. For "\r\n" only the CR
        /// is consumed.
        /// </summary>
        protected virtual void jumpEndOfLine(string code, ref int pos)
        {
            Token t = getNextToken(code, ref pos);
            while (t.type != TokenType.EndOfLine && t.type != TokenType.EndOfString)
            {
                t = getNextToken(code, ref pos);
            }
        }
        /// <summary>
        /// Reads a double-quoted string whose opening quote is already consumed, leaving pos after
        /// the closing quote. A line break or the end fails; an end right at the start returns
        /// false without recording anything. With escaping, \" \n and \t become a quote, newline
        /// and tab, and any other escaped character is kept without its backslash, so \x gives x.
        /// Without escaping, the backslash is copied as text.
        /// </summary>
        protected virtual bool parseString(ParseContext parseContext, string code, ref int pos, out string s, bool escaping, bool setError)
        {
            s = "";
            Token t = getNextToken(code, ref pos);
            if (t.type == TokenType.EndOfString) return false;
            StringBuilder b = new StringBuilder();
            while (t.type != TokenType.QuotationMarks)
            {
                switch (t.type)
                {
                    case TokenType.QuotationMarks:
                        int p = pos;
                        var x = getNextNonSpacesToken(code, ref p);
                        if (x.type == TokenType.Plus)
                        {
                            var y = getNextNonSpacesToken(code, ref p);
                            if (y.type == TokenType.QuotationMarks)
                            {
                                pos = p;
                                t = getNextToken(code, ref pos);
                            }
                        }
                        else if (x.type == TokenType.Minus)
                        {
                            var y = getNextNonSpacesToken(code, ref p);
                            if (y.type == TokenType.QuotationMarks)
                            {
                                pos = p;
                                t = getNextToken(code, ref pos);
                            }
                        }
                        else if (x.type == TokenType.QuotationMarks)
                        {
                            b.Append('\"');
                            t = getNextToken(code, ref pos);
                            t = getNextToken(code, ref pos);
                        }
                        break;
                    case TokenType.EndOfLine:
                        if (setError) setLastError("Unexpected Linefeed", code, pos);
                        return false;
                    case TokenType.EndOfString:
                        if (setError) setLastError("string not closed", code, pos);
                        return false;
                    case TokenType.Backslash:
                        if (escaping)
                        {
                            // The escape is read as a single character so that "\name" yields 'n'
                            // and then "ame". A merged read would give "name" and miss the \n
                            // escape.
                            t = getNextToken(code, ref pos, true);
                            if (t.type == TokenType.QuotationMarks)
                            {
                                b.Append('\"');
                                // Clear is called on a handled escape before the shared append
                                // below. The loop then reads a fresh token, so an escaped quote
                                // does not end the string.
                                t.Clear();
                            }
                            if (t.IsEqual("n"))
                            {
                                b.Append('\n');
                                t.Clear();
                            }
                            if (t.IsEqual("t"))
                            {
                                b.Append('\t');
                                t.Clear();
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Ordinary tokens, including merged runs of spaces or slashes, are copied
                // verbatim.
                if (t.s != "") b.Append(t.s);
                t = getNextToken(code, ref pos);
            }
            s = b.ToString();
            return true;
        }
        /// <summary>
        /// Apostrophe-delimited form of parseString, with the same line, end and escape rules; \'
        /// gives an apostrophe. It adds doubling: two adjacent apostrophes after some content stand
        /// for one literal apostrophe.
        /// </summary>
        protected virtual bool parseStringApostrophe(ParseContext parseContext, string code, ref int pos, out string s, bool escaping, bool setError)
        {
            s = "";
            Token t = getNextToken(code, ref pos);
            if (t.type == TokenType.EndOfString) return false;
            StringBuilder b = new StringBuilder();
            while (t.type != TokenType.Apostrophe)
            {
                switch (t.type)
                {
                    case TokenType.Apostrophe:
                        int p = pos;
                        var x = getNextNonSpacesToken(code, ref p);
                        if (x.type == TokenType.Plus)
                        {
                            var y = getNextNonSpacesToken(code, ref p);
                            if (y.type == TokenType.QuotationMarks)
                            {
                                pos = p;
                                t = getNextToken(code, ref pos);
                            }
                        }
                        else if (x.type == TokenType.Minus)
                        {
                            var y = getNextNonSpacesToken(code, ref p);
                            if (y.type == TokenType.QuotationMarks)
                            {
                                pos = p;
                                t = getNextToken(code, ref pos);
                            }
                        }
                        else if (x.type == TokenType.Apostrophe)
                        {
                            b.Append("'");
                            t = getNextToken(code, ref pos);
                            t = getNextToken(code, ref pos);
                        }
                        break;
                    case TokenType.EndOfLine:
                        if (setError) setLastError("Unexpected Linefeed", code, pos);
                        return false;
                    case TokenType.EndOfString:
                        if (setError) setLastError("string not closed", code, pos);
                        return false;
                    case TokenType.Backslash:
                        if (escaping)
                        {
                            t = getNextToken(code, ref pos, true);
                            if (t.type == TokenType.Apostrophe)
                            {
                                b.Append("'");
                                t.Clear();
                            }
                            if (t.IsEqual("n"))
                            {
                                b.Append('\n');
                                t.Clear();
                            }
                            if (t.IsEqual("t"))
                            {
                                b.Append('\t');
                                t.Clear();
                            }
                        }
                        break;
                    default:
                        break;
                }
                if (t.s != "") b.Append(t.s);
                t = getNextToken(code, ref pos);
                // Doubling check. For 'it''s', after "it" the next token is an apostrophe and the
                // peek finds another, so one "'" is appended, both are consumed and reading
                // resumes at "s", giving it's. The check runs only after a token has been handled,
                // so '' right after the opening quote ends the string as empty.
                if (t.type == TokenType.Apostrophe && peekNextToken(code, pos).type == TokenType.Apostrophe)
                {
                    b.Append("'");
                    getNextToken(code, ref pos);
                    t = getNextToken(code, ref pos);
                }
            }
            s = b.ToString();
            return true;
        }
        /// <summary>
        /// Reads a char literal after its opening apostrophe up to the closing one; it is not
        /// limited to one character. Escapes \" \n \t and \' are translated. Any other escaped
        /// character is dropped together with its backslash. Running into the end records
        /// "Unexpected end of char" through setLastError.
        /// </summary>
        protected virtual bool parseChar(ParseContext parseContext, string code, ref int pos, out string s, bool escaping, bool setError)
        {
            s = "";
            Token t = getNextToken(code, ref pos);
            if (t.type == TokenType.EndOfString) return false;
            StringBuilder b = new StringBuilder();
            while (t.type != TokenType.Apostrophe && t.type != TokenType.EndOfString)
            {
                if (t.type == TokenType.Backslash && escaping)
                {
                    t = getNextToken(code, ref pos, true);
                    if (t.type == TokenType.QuotationMarks)
                    {
                        b.Append('\"');
                    }
                    else if (t.IsEqual("n"))
                    {
                        b.Append('\n');
                    }
                    else if (t.IsEqual("t"))
                    {
                        b.Append('\t');
                    }
                    else if (t.IsEqual("'"))
                    {
                        b.Append('\'');
                    }
                }
                else if (t.s != "") b.Append(t.s);
                t = getNextToken(code, ref pos);
            }
            if (t.type == TokenType.EndOfString) setLastError("Unexpected end of char", code, pos);
            s = b.ToString();
            return true;
        }
        /// <summary>
        /// Skips blanks, then collects touching LetterOrDigit tokens. Under ParserEx, where each
        /// token is one character, this rebuilds the whole word: "ab1 c" gives "ab1". It always
        /// returns true; a non-word first token is consumed and s is left empty.
        /// </summary>
        protected virtual bool parseLetterOrDigits(ParseContext parseContext, string code, ref int pos, out string s)
        {
            Token t = getNextNonSpacesToken(code, ref pos);
            StringBuilder b = new StringBuilder();
            while (t.type == TokenType.LetterOrDigit)
            {
                b.Append(t.s);
                if (peekNextToken(code, pos).type != TokenType.LetterOrDigit) break;
                t = getNextToken(code, ref pos);
            }
            s = b.ToString();
            return true;
        }
        /// <summary>
        /// Like parseLetterOrDigits, but also joins the listed token types. With Underscore,
        /// "my_var x" gives "my_var", where the plain version stops at "my".
        /// </summary>
        protected virtual bool parseLetterOrDigitsWith(ParseContext parseContext, string code, ref int pos, out string s, params TokenType[] tokens)
        {
            Token t = getNextNonSpacesToken(code, ref pos);
            StringBuilder b = new StringBuilder();
            while (t.type == TokenType.LetterOrDigit || tokens.Contains(t.type))
            {
                b.Append(t.s);
                if (peekNextToken(code, pos).type != TokenType.LetterOrDigit && !tokens.Contains(peekNextToken(code, pos).type)) break;
                t = getNextToken(code, ref pos);
            }
            s = b.ToString();
            return true;
        }
        /// <summary>
        /// Word look-ahead on a copy of pos.
        /// </summary>
        protected virtual bool peekLetterOrDigits(ParseContext parseContext, string code, int pos, out string s)
        {
            int p = pos;
            return parseLetterOrDigits(parseContext, code, ref p, out s);
        }
        #endregion

        #region Private
        protected string lastError = "";
        protected string filename = "";
        #endregion
    }

    /// <summary>
    /// Parser whose default reader yields one-character tokens. Helpers that call the two-argument
    /// getNextToken, such as peekNextToken and getNextNonSpacesToken, see single characters; calls
    /// that pass oneChar explicitly are unaffected.
    /// </summary>
    public class ParserEx : Parser 
    {
        #region Protected
        protected override Token getNextToken(string code, ref int pos)
        {
            return getNextToken(code, ref pos, true);
        }
        #endregion
    }
}
