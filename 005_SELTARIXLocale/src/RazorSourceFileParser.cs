using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace SELTARIX.Locale {
    public class RazorSourceFileParser: ISourceParser {
        public bool             ThrowException { get; set; }
        public bool             NoTx { get; set; }
        public string           TranslationsNamespace { get; set; }

        protected SourceTexts               texts = new SourceTexts();
        protected List<ParseContext>        designers = new List<ParseContext>();
        protected string                    lastError = "";
        protected string                    filename = "";



        #region Init
        // ====================================================================
        public RazorSourceFileParser(string filename) {
            this.filename = filename;
            ThrowException = false;
        }
        #endregion Init



        #region Property
        // ====================================================================
        public string LastError {
            get { return lastError; }
        }

        // ====================================================================
        public string Filename {
            get { return filename; }
        }
        #endregion Property



        #region Suport
        // ====================================================================
        protected virtual bool memberIsLocalizable (string member) {
            return ((string.Compare(member, "Name", true) == 0) ||
                    (string.Compare(member, "Text", true) == 0) ||
                    (string.Compare(member, "ToolTipText", true) == 0) ||
                    (string.Compare(member, "Hint", true) == 0));
        }

        // ====================================================================
        protected virtual void setLastError(string text, string code, int pos) {
            if (ThrowException)
                throw new Exception(text);
            else {
                Console.WriteLine("Error in " + filename);
                Console.WriteLine("Text:   " + text);
                int pos1 = Math.Max(0, Math.Min(pos - 20, code.Length));
                Console.WriteLine("Source: " + code.Substring(pos1, Math.Min(40, code.Length - pos1)));

                string s = "";
                for (int i = pos1; i < pos - 1; i++)
                    s += " ";
                Console.WriteLine("        " + s + "^");
            }
            lastError = text;
        }
        #endregion Suport



        #region SourceTexts
        // ====================================================================
        protected virtual SourceText foundText (ParseContext context, int pos, string id, string text, string comment) {
            return foundText(context, pos, id, text, comment, "");
        }

        // ====================================================================
        protected virtual SourceText foundText(ParseContext context, int pos, string id, string text, string comment, string member) {
            if (text.Trim().StartsWith("'"))
                setLastError("Text starts with '.", text, 0);
            var t = new SourceText();
            t.Id = id;
            t.Member = member;
            t.Original = text;
            t.Comment = comment;
            t.Context = new ParseContext(context, pos);
            texts.Add(t);
            context.currentLineTexts.Add(t);

            return t;
        }
        #endregion SourceTexts



        #region Token
        protected virtual TokenType getCharType (char c) {
            if (c == ' ')
                return TokenType.Spaces;
            if (char.IsLetterOrDigit(c))
                return TokenType.LetterOrDigit;
            if (c == '(')
                return TokenType.OpenBracket;
            if (c == ')')
                return TokenType.ClosingBracket;
            if (c == '[')
                return TokenType.OpenSquareBracket;
            if (c == ']')
                return TokenType.ClosingSquareBracket;
            if (c == '{')
                return TokenType.OpenBlock;
            if (c == '}')
                return TokenType.ClosingBlock;
            if (c == '.')
                return TokenType.Point;
            if ((c == '/') || (c == '*'))
                return TokenType.SlashOrStar;
            if (c == '"')
                return TokenType.QuotationMarks;
            if (c == ';')
                return TokenType.Semicolon;
            if (c == '&')
                return TokenType.Ampersand;
            if (c == '#')
                return TokenType.Sharp;
            if (c == '+')
                return TokenType.Plus;
            if (c == ',')
                return TokenType.Comma;
            if (c == '=')
                return TokenType.Equal;
            if (c == '_')
                return TokenType.Underscore;
            if (c == '\\')
                return TokenType.Backslash;
            if (c == '\'')
                return TokenType.Apostrophe;
            if (c == '<')
                return TokenType.Smaller;
            if (c == ':')
                return TokenType.Colon;
            if (c == '>')
                return TokenType.Larger;
            if (c == '@')
                return TokenType.At;
            if (c == '%')
                return TokenType.Percent;
            if ((c == '\r')||(c=='\n'))
                return TokenType.EndOfLine;

            return TokenType.Others;
        }


        // ====================================================================
        protected virtual bool isOneCharToken(TokenType type) {
            switch (type) {
                case TokenType.Spaces:
                case TokenType.SlashOrStar:
                    return false;
                default:
                    return type != TokenType.LetterOrDigit;
            }
        }

        // ====================================================================
        protected virtual Token getNextToken (string code, ref int pos) {
            return getNextToken(code, ref pos, false);
        }

        // ====================================================================
        protected virtual Token getNextToken(string code, ref int pos, bool oneChar) {
            Token result = new Token();
            if (pos < code.Length) {
                result.pos = pos;
                result.length = 1;
                result.type = getCharType(code[pos]);
                result.context = code.Substring(pos);

                var s = new StringBuilder(Convert.ToString(code[pos]));
                pos++;
                if (!isOneCharToken(result.type) && !oneChar) {
                    while ((pos < code.Length) && (getCharType(code[pos]) == result.type)) {
                        s.Append(code[pos]);
                        result.length++;
                        pos++;
                    }
                }
                result.s = s.ToString();
            } else {
                result.type = TokenType.EndOfString;
            }
            return result;
        }

        // ====================================================================
        protected virtual Token getNextNonSpacesToken (string code, ref int pos) {
            Token t = getNextToken(code, ref pos);
            while ((t.type == TokenType.Spaces) || (t.type == TokenType.EndOfLine)) 
                t = getNextToken(code, ref pos);

            return t;
        }

        // ====================================================================
        protected virtual Token peekNextToken (string code, int pos) {
            int pos1 = pos;
            return getNextToken(code, ref pos1);
        }

        // ====================================================================
        protected virtual Token peekNextNonSpacesToken(string code, int pos) {
            int pos1 = pos;

            return getNextNonSpacesToken(code, ref pos1);
        }

        // ====================================================================
        protected virtual string getNextTextToEndOfLine(string code, ref int pos) {
            StringBuilder sb = new StringBuilder();

            for (Token t = getNextToken(code, ref pos); (t.type != TokenType.EndOfString) && (t.type != TokenType.EndOfLine); t = getNextToken(code, ref pos))
                sb.Append(t.s);

            return sb.ToString();
        }

        // ====================================================================
        protected virtual bool isNextToken (string code, ref int pos, TokenType type, bool setError) {
            var t = getNextToken(code, ref pos);
            bool result = (t.type == type);
            if (!result && setError)
                setLastError("other token expected", code, pos);

            return result;
        }

        // ====================================================================
        protected virtual bool isNextNonSpacesToken(string code, ref int pos, TokenType type, bool setError) {
            var t = getNextNonSpacesToken(code, ref pos);
            bool result = t.type == type;
            if (!result && setError)
                setLastError("other token expected", code, pos);

            return result;
        }

        // ====================================================================
        protected virtual bool jumpOverNextToken (string code, ref int pos, TokenType type, bool setError) {
            return isNextToken(code, ref pos, type, setError);
        }

        // ====================================================================
        protected virtual bool isNextTokenLetterOrDigit (string code, ref int pos, string text, bool setError) {
            var t = getNextToken(code, ref pos);

            if (t.type != TokenType.LetterOrDigit) {
                if (setError) 
                    setLastError(text + " expected", code, pos);
                return false;
            }

            return t.IsEqual(text);
        }

        // ====================================================================
        protected virtual bool isNextNonSpacesTokenLetterOrDigit(string code, ref int pos, string text, bool setError) {
            var t = getNextNonSpacesToken(code, ref pos);

            if (t.type != TokenType.LetterOrDigit) {
                if (setError)
                    setLastError(text + " expected", code, pos);
                return false;
            }

            return t.IsEqual(text);
        }

        // ====================================================================
        protected virtual bool isNextTokenLetterOrDigit(string code, ref int pos, string[] texts, bool setError) {
            var t = getNextToken(code, ref pos);

            if (t.type != TokenType.LetterOrDigit) {
                if (setError) {
                    string s = string.Empty;
                    foreach (var t1 in texts) {
                        if (s.Length > 0)
                            s += ", ";
                        s += t1;
                    }
                    setLastError(s + " expected", code, pos);
                }
                return false;
            }

            foreach (var s in texts) 
                if (t.IsEqual(s))
                    return true;

            return false;
        }

        // ====================================================================
        protected virtual bool isNextNonSpacesTokenLetterOrDigit(string code, ref int pos, string[] texts, bool setError) {
            var t = getNextNonSpacesToken(code, ref pos);

            if (t.type != TokenType.LetterOrDigit) {
                if (setError) {
                    string s = string.Empty;
                    foreach (var t1 in texts) {
                        if (s.Length > 0)
                            s += ", ";
                        s += t1;
                    }
                    setLastError(s + " expected", code, pos);
                }
                return false;
            }

            foreach (var s in texts)
                if (t.IsEqual(s))
                    return true;

            return false;
        }

        // ====================================================================
        protected virtual bool jumpToNextToken (string code, ref int pos, TokenType type, TokenType endToken, bool include, bool setError) {
            int pos1 = pos;

            var t = getNextToken(code, ref pos1);
            while (t.type != type) {
                pos = pos1;
                t = getNextToken(code, ref pos1);
                if (include) 
                    pos = pos1;

                if (t.type == TokenType.EndOfString) {
                    if (setError)
                        setLastError("Unexpected end of string", code, pos);
                    return false;
                }
                if ((t.type == endToken) && (endToken != type)) {
                    if (setError)
                        setLastError("Missing token", code, pos);
                    return false;
                }
            }

            return true;
        }

        // ====================================================================
        protected virtual void jumpEndOfLine(string code, ref int pos) {
            for (Token t = getNextToken(code, ref pos); (t.type != TokenType.EndOfLine) && (t.type != TokenType.EndOfString); t = getNextToken(code, ref pos)) ;
        }

        // ====================================================================
        protected virtual bool parseScriptBlock (ParseContext parseContext, string code, ref int pos) {
            Token t = getNextToken(code, ref pos), lastToken = null;

            while (t.type != TokenType.EndOfString) {
                t = getNextToken(code, ref pos);

                switch (t.type) {
                    case TokenType.LetterOrDigit:
                        if (!parseContext.inRemark)
                            if (!parseLetterOrDigit(parseContext, code, ref pos, lastToken, t))
                                return false;
                        break;

                    case TokenType.Smaller:
                        t = getNextToken(code, ref pos);
                        if (t.s == "/") {
                            t = getNextToken(code, ref pos);
                            if (t.s == "script")
                                return true;
                        }
                        break;
                }

                lastToken = t;
            }

            return false;
        }


        // ====================================================================
        protected virtual bool parseString (ParseContext parseContext,string code, ref int pos, out string s, bool escaping, bool setError) {
            s = "";
            Token t = getNextToken(code, ref pos);

            if (t.type == TokenType.EndOfString) 
                return false;
            
            var sb = new StringBuilder();
            while (true) {
                switch (t.type) {
                    case TokenType.QuotationMarks:
                        int pos1 = pos;
                        switch (getNextNonSpacesToken(code, ref pos1).type) {
                            case TokenType.Plus:
                                if (getNextNonSpacesToken(code, ref pos1).type == TokenType.QuotationMarks) {
                                    pos = pos1;
                                    t = getNextToken(code, ref pos);
                                    continue;
                                }
                                s = sb.ToString();
                                return true;
                            
                            case TokenType.QuotationMarks:
                                sb.Append('"');
                                t = getNextToken(code, ref pos);
                                t = getNextToken(code, ref pos);
                                continue;
                        }
                        s = sb.ToString();
                        return true;

                    case TokenType.EndOfLine:
                        if (setError)
                            setLastError("Unexpected Linefeed", code, pos);
                        return false;

                    case TokenType.EndOfString:
                        if (setError)
                            setLastError("String not closed", code, pos);
                        return false;

                    case TokenType.Backslash:
                        if (escaping) {
                            t = getNextToken(code, ref pos, true);
                            if (t.type == TokenType.QuotationMarks) {
                                sb.Append('"');
                                t.Clear();
                            }
                            if (t.IsEqual("n")) {
                                sb.Append('\n');
                                t.Clear();
                            }
                            if (t.IsEqual("t")) {
                                sb.Append('\t');
                                t.Clear();
                            }
                        }
                        break;
                }
                if (t.s != "")
                    sb.Append(t.s);
                t = getNextToken(code, ref pos);
            }
        }

        // ====================================================================
        protected virtual bool parseChar(ParseContext parseContext, string code, ref int pos, out string s, bool escaping, bool setError) {
            s = "";
            Token t = getNextToken(code, ref pos);

            if (t.type == TokenType.EndOfString) 
                return false;

            var sb = new StringBuilder();
            
            for (; (t.type != TokenType.Apostrophe) && (t.type != TokenType.EndOfString); t = getNextToken(code, ref pos))
                if ((t.type == TokenType.Backslash) & escaping) {
                    t = getNextToken(code, ref pos, true);
                    if (t.type == TokenType.QuotationMarks) 
                        sb.Append('"');
                    else
                        if (t.IsEqual("n"))
                            sb.Append('\n');
                    else
                        if (t.IsEqual("t"))
                            sb.Append('\t');
                    else
                        if (t.IsEqual("'"))
                            sb.Append('\'');
                } else
                    if (t.s != "")
                        sb.Append(t.s);

            if (t.type == TokenType.EndOfString)
                setLastError("Unexpected end of char", code, pos);

            s = sb.ToString();
            return true;
        }

        // ====================================================================
        protected virtual bool parseLocaleParameters(ParseContext parseContext, string code, ref int pos, int countParams = 0) {
            int oldPos = pos;

            var ss = new List<string>();
            ss.Add("");

            for (Token t = getNextNonSpacesToken(code, ref pos); t.type != TokenType.ClosingBracket; t = getNextNonSpacesToken(code, ref pos)) {
                switch (t.type) {
                    case TokenType.Comma:
                        ss.Add("");
                        break;

                    case TokenType.At:
                        jumpOverNextToken(code, ref pos, TokenType.QuotationMarks, true);
                        if (!parseString(parseContext, code, ref pos, out var s, false, true))
                            return false;
                        ss[ss.Count - 1] = s;
                        break;

                    case TokenType.QuotationMarks:
                        if (!parseString(parseContext, code, ref pos, out s, true, true))
                            return false;
                        ss[ss.Count - 1] = s;
                        break;

                    case TokenType.EndOfString:
                        setLastError("unexpected end of string", code, pos);
                        return false;
                }

                if ((countParams > 0) && (ss.Count == countParams))
                    break;
            }

            switch (ss.Count) {
                case 1:
                    foundText(parseContext, pos, null, ss[0], null);
                    break;
                case 2:
                    if (!ss[0].StartsWith(parseContext.currentNamespace, StringComparison.Ordinal))
                        setLastError($"Invalid ID: {ss[0]} Namespace is missing:{parseContext.currentNamespace}", code, oldPos);
                    foundText(parseContext, pos, ss[0], ss[1], "");
                    break;
                case 3:
                    if (!ss[0].StartsWith(parseContext.currentNamespace, StringComparison.Ordinal))
                        setLastError($"Invalid ID: {ss[0]} Namespace is missing:{parseContext.currentNamespace}", code, oldPos);
                    foundText(parseContext, pos, ss[0], ss[1], ss[2]);
                    break;
            }

            return true;
        }

        // ====================================================================
        protected virtual bool parseLocale(ParseContext parseContext, string code, ref int pos) {
            if (!isNextNonSpacesToken(code, ref pos, TokenType.Point, false))
                return true;

            if (!isNextTokenLetterOrDigit(code, ref pos, "Locale", false))
                return true;

            if (!isNextToken(code, ref pos, TokenType.Point, false))
                return true;

            if (!isNextTokenLetterOrDigit(code, ref pos, "Texts", false))
                return true;

            if (!isNextToken(code, ref pos, TokenType.Point, false))
                return true;

            var t = getNextNonSpacesToken(code, ref pos);
            if ((t.type != TokenType.Underscore) && (t.type != TokenType.LetterOrDigit)) {
                setLastError("Unexpected Method", code, pos);
                return false;
            }

            bool withFormat = ((t.type == TokenType.LetterOrDigit) && t.s == "Format");
            bool withFormatContext = ((t.type == TokenType.LetterOrDigit) && t.s == "FormatContext");

            if (!isNextNonSpacesToken(code, ref pos, TokenType.OpenBracket, false))
                return true;

            return parseLocaleParameters(parseContext, code, ref pos, withFormatContext?3:(withFormat?1:0));
        }

        // ====================================================================
        protected virtual bool parseLetterOrDigit (ParseContext parseContext, string code, ref int pos, Token lastToken, Token nextToken) {
            if (nextToken.IsEqual("SELTARIX")) {
                parseLocale(parseContext, code, ref pos);
                return true;
            }

            return true;
        }

        // ====================================================================
        protected virtual bool parseBlock (ParseContext parseContext, string code, ref int pos, TokenType endToken) {
            Token t = getNextToken(code, ref pos), lastToken = null;

            while (t.type != endToken) {
                switch (t.type) {
                    case TokenType.SlashOrStar:
                        if ((t.s == "//") || (t.s == "///")) {
                            if (parseContext.currentLineTexts.Count(m => string.IsNullOrEmpty(m.Comment)) > 0) {
                                var s = getNextTextToEndOfLine(code, ref pos);
                                if (!string.IsNullOrEmpty(s)) 
                                    parseContext.currentLineTexts.Where(m => string.IsNullOrEmpty(m.Comment)).ToList().ForEach(m => m.Comment = s.Trim());
                            } else
                                jumpEndOfLine(code, ref pos);
                            parseContext.currentLineTexts.Clear();
                        }

                        if (t.s == "/*")
                            parseContext.inRemark = true;
                        if (t.s == "/**")
                            parseContext.inRemark = true;
                        if (t.s == "*/")
                            parseContext.inRemark = false;
                        break;

                    case TokenType.OpenBlock:
                        if (!parseContext.inRemark)
                            if (!parseBlock(new ParseContext(parseContext, pos), code, ref pos, TokenType.ClosingBlock))
                                return false;
                        break;

                    case TokenType.LetterOrDigit:
                        if (!parseContext.inRemark)
                            if (!parseLetterOrDigit(parseContext, code, ref pos, lastToken, t))
                                return false;
                        break;

                    case TokenType.EndOfString:
                        setLastError("Unexpected end of source", code, parseContext.Pos);
                        return false;

                    case TokenType.At:
                        parseContext.inRemark = false;
                        break;

                    case TokenType.EndOfLine:
                        parseContext.NewLine();
                        break;

                    case TokenType.Smaller:
                        if (peekNextToken(code, pos).s == "script")
                            parseScriptBlock(parseContext, code, ref pos);
                        break;

                }
                lastToken = t;
                t = getNextToken(code, ref pos);
            }

            return true;
        }
        #endregion Token



        #region Parsing
        // ====================================================================
        protected virtual bool parseNoTx(string code) {
            NoTx = true;

            int pos = 0;
            var parseContext = new ParseContext(pos);
            parseContext.inNoTx = true;
            Token t = getNextToken(code, ref pos);
            while (t.type != TokenType.EndOfString) {
                switch (t.type) {
                    case TokenType.EndOfLine:
                        break;

                    case TokenType.SlashOrStar:
                        if ((t.s == "//") && (getNextToken(code, ref pos).s == "TRANSLATIONS") && (getNextToken(code, ref pos).type == TokenType.Colon)) {
                            TranslationsNamespace = getNextTextToEndOfLine(code, ref pos);
                        } else {
                            if (t.s == "/*")
                                parseContext.inRemark = true;
                            if (t.s == "/**")
                                parseContext.inRemark = true;
                            if (t.s == "*/")
                                parseContext.inRemark = false;
                        }
                        break;

                    default:
                        return true;
                }

                t = getNextToken(code, ref pos);
            }

            return true;
        }

        // ====================================================================
        protected virtual bool parseSourceCode(string code) {
            if (code.Contains("//NOTX")||code.Contains("<auto-generated>")) {
                parseNoTx(code);
                return true;
            }

            int pos = 0;
            var parseContext = new ParseContext(pos);
            return parseBlock(parseContext, code, ref pos, TokenType.EndOfString);
        }

        // ====================================================================
        protected virtual bool parseFile(string filename) {
            using (var sr = new StreamReader(filename, Encoding.UTF8)) {
                var result = parseSourceCode(sr.ReadToEnd());
                sr.Close();
                return result;
            }
        }
        #endregion Parsing



        #region Execute
        // ====================================================================
        public virtual bool Execute() {
            texts.Clear();
            return parseFile(filename);
        }
        #endregion Execute



        #region Property
        // ====================================================================
        public SourceTexts Texts {
            get { return texts; }
        }

        // ====================================================================
        public List<ParseContext> Designers {
            get { return designers; }
        }
        #endregion Property
    }
}
