/*
 * Turns a template text into a Document tree of literal text, placeholders, comments and bracketed
 * sub-statements. Tokenizer.Parse walks the text with the inherited token reader. parseBlock
 * gathers plain tokens into a TokenizerParseContext and flushes them as Text items whenever a '['
 * group, a '{' variable or a '//' comment starts, or the block ends. For nested brackets and
 * variable parameters it recurses with a child context that owns a fresh Document. Each item
 * records its source offset and length, and the AddItem event can veto it before it is added. A
 * '{$insert...}' placeholder instead asks the Insert event for a document to embed. Parse fails
 * with TokenizerParseException when any step recorded an error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using SELTARIX.Locale;

namespace SELTARIX.Library.Tokens
{
    /// <summary>
    /// Ordered list of parsed items. Nested bracket groups appear as SubStatement items holding
    /// their own Document.
    /// </summary>
    public class Document
    {
        #region Public
        public Document()
        {
            Items = new List<Item>();
        }

        /// <summary>
        /// Starts with the whole text as a single Text item.
        /// </summary>
        public Document(string text)
        {
            Items = new List<Item>();
            Items.Add(new Text(text));
        }
        public List<Item> Items { get; set; }
        /// <summary>
        /// Flattens the tree depth-first: each item is followed by all items of its SubStatement's
        /// document, recursively, so [A, S{B, C}, D] gives A, S, B, C, D.
        /// </summary>
        public List<Item> AllItems { get {
                var result = new List<Item>();
                Items.ForEach(m =>
                {
                    result.Add(m);
                    if (m is SubStatement)
                    {
                        result.AddRange((m as SubStatement).Document.AllItems);
                    }
                });
                return result;
            } }
        /// <summary>
        /// Updates the top-level Placeholder with this name, or appends a new one if none exists;
        /// nested documents are not searched. SingleOrDefault throws InvalidOperationException when
        /// two top-level placeholders share the name.
        /// </summary>
        public void Set(string name, string value)
        {
             Placeholder p = Items.SingleOrDefault(m => m is Placeholder && m.Name == name) as Placeholder;
            if (p == null)
            {
                p = new Placeholder();
                p.Name = name;
                Items.Add(p);
            }
            p.Value = value;
        }
        /// <summary>
        /// Joins the ToString of every non-hidden item at this level. A SubStatement contributes
        /// its own Value, not its nested Document, and a null Value appends nothing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (var item in Items.Where(m => !m.Hidden))
            {
                result.Append(item.ToString());
            }
            return result.ToString();
        }
        #endregion
    }
    /// <summary>
    /// Base of all document entries. Index and Length are filled by Tokenizer with the item's
    /// offset and span in the parsed source.
    /// </summary>
    public class Item
    {
        #region Public
        public long ItemID { get; set; }
        public string Value { get; set; }
        public object Tag { get; set; }

        public bool Hidden { get; set; }
        public bool Optional { get; set; }

        public int Index { get; set; }
        public int Length { get; set; }
        public string Name { get; set; }

        #endregion

        #region Overrides
        public override string ToString()
        {
            return Value;
        }
        #endregion

    }
    /// <summary>
    /// A bracketed group or an embedded insert document. Exclusive marks groups opened with "[|";
    /// Required marks $insert results.
    /// </summary>
    public class SubStatement : Item
    {
        public Document Document { get; set; }
        public bool Exclusive { get; set; }
        public bool Required { get; set; }
    }
    public class Text : Item
    {
        public Text(string value)
        {
            base.Value = value;
        }
    }
    /// <summary>
    /// Per-level parse state: the Document that receives items, plus the pending literal text and
    /// the source span it covers.
    /// </summary>
    public class TokenizerParseContext : ParseContext
    {
        #region Public
        public Document Document;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underlined { get; set; }
        public bool LineThrough { get; set; }
        public int? CurrentPosition { get; set; }
        public int? CurrentLength { get; set; }
        #endregion
        #region Locales
        public StringBuilder CurrentText = new StringBuilder();
        #endregion
        #region Ctor
        public TokenizerParseContext(int pos) : base(pos)
        {
            Document = new Document();
        }

        /// <summary>
        /// Child context. It shares the parent's Document reference and copies Bold, Italic and
        /// Underlined, but starts with empty pending text and no span. Callers that nest assign a
        /// fresh Document right after.
        /// </summary>
        public TokenizerParseContext(TokenizerParseContext context, int pos) : base(pos)
        {
            Document = context.Document;
            Bold = context.Bold;
            Italic = context.Italic;
            Underlined = context.Underlined;
        }
        #endregion

        #region Public
        public void Append(Token token)
        {
            this.UpdatePosition(token);
            CurrentText.Append(token.s);
        }
        /// <summary>
        /// The first token after a Clear fixes the start, and later tokens add their lengths:
        /// tokens at 5 (length 3) and 8 (length 1) give position 5, length 4. The length is a sum
        /// of token lengths, so tokens skipped between them are not counted.
        /// </summary>
        public void UpdatePosition(Token token)
        {
            if (!CurrentPosition.HasValue)
            {
                CurrentPosition = token.pos;
                CurrentLength = 0;
            }
            CurrentLength += token.length;
        }
        /// <summary>
        /// Called after each flush, so the next literal run starts a new span.
        /// </summary>
        public void Clear()
        {
            CurrentText.Clear();
            CurrentPosition = null;
            CurrentLength = null;
        }
        #endregion
    }
    public class TokenizerParseException : Exception
    {
        #region Ctor
        public TokenizerParseException(string message) : base(message)
        {
        }
        #endregion
    }
    public class TokenizerEventArgs : EventArgs
    {
        #region Public
        public bool Cancel { get; set; }
        #endregion
    }
    public class Tokenizer : Parser
    {
        #region Public
        /// <summary>
        /// Options read by parseBlock: drop line breaks, drop tabs, collapse each space run to one
        /// blank, drop spaces at line start, and keep '//' comments as literal text.
        /// </summary>
        public bool IgnoreNewLine;
        public bool IgnoreTab;
        public bool ReduceMultipleSpaces;
        public bool IgnoreIndentSpaces;
        public bool IgnoreRemarks;

        public int OpenBlockCount;

        /// <summary>
        /// Returns null for null or empty input. The top level is parsed to EndOfString with indent
        /// on, and any recorded error becomes a TokenizerParseException. With ThrowException set,
        /// setLastError throws a plain Exception instead, which TryParse does not catch.
        /// </summary>
        public Document Parse(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            int pos = 0;
            TokenizerParseContext context = new TokenizerParseContext(pos);
            parseBlock(context, code, ref pos, TokenType.EndOfString, true);
            if (!string.IsNullOrEmpty(lastError)) throw new TokenizerParseException(LastError);
            return context.Document;
        }

        /// <summary>
        /// Returns null instead of throwing when parsing records an error.
        /// </summary>
        public Document TryParse(string code)
        {
            try
            {
                return this.Parse(code);
            }
            catch (TokenizerParseException)
            {
                return null;
            }
        }

        #endregion

        #region Protected
        protected virtual bool parseBlock(TokenizerParseContext parseContext, string code, ref int pos, TokenType endToken, bool indent)
        {
            Token token = null;
            return parseBlock(parseContext, code, ref pos, endToken, out token, indent);
        }
        /// <summary>
        /// Emits the pending literal text as one Text item with its span; nothing is emitted for
        /// empty text. The pending state is cleared even when an AddItem handler cancels the item.
        /// </summary>
        protected void flushElements(TokenizerParseContext parseContext)
        {
            if (parseContext.CurrentText.Length <= 0) return;
            Text item = new Text(parseContext.CurrentText.ToString());
            item.Index = parseContext.CurrentPosition.Value;
            item.Length = parseContext.CurrentLength.Value;
            if (OnAddItem(item))
            {
                parseContext.Document.Items.Add(item);
            }
            parseContext.Clear();
        }
        #endregion

        #region Private
        /// <summary>
        /// Parses a "{...}" variable whose '{' is already consumed and counted in the span, ending
        /// after the matching '}'. A leading '-' hides it and a following '?' makes it optional, in
        /// that order. Name characters run until the first comma, after which come comma-separated
        /// parameters, each either a value or name=value. "{x,a,b=2}" gives name x with parameters
        /// "a" and b="2".
        /// </summary>
        protected virtual bool parseVariable(TokenizerParseContext parseContext, string code, ref int pos)
        {
            Token token = getNextToken(code, ref pos);
            parseContext.UpdatePosition(token);
            List<string> p = new List<string>();
            bool parameters = false;
            Placeholder placeHolder = new Placeholder();
            if (token.type == TokenType.Minus)
            {
                placeHolder.Hidden = true;
                token = getNextToken(code, ref pos);
                parseContext.UpdatePosition(token);
            }
            if (token.type == TokenType.Question)
            {
                placeHolder.Optional = true;
                token = getNextToken(code, ref pos);
                parseContext.UpdatePosition(token);
            }

            Parameter parameter = null;
            while (token.type != TokenType.ClosingBlock)
            {
                // A backslash makes the next token literal, so "\," or "\}" become part of the
                // name or value instead of acting as separators.
                if (token.type == TokenType.Backslash)
                {
                    token = getNextToken(code, ref pos);
                    token.type = TokenType.LetterOrDigit;
                }
                switch (token.type)
                {
                    // A nested variable in a parameter is parsed into its own Document. The
                    // parameter keeps the first item as its PlaceHolder and the raw source text as
                    // its Value. The parent span grows by the nested length minus the '{' already
                    // counted: '{' at 10 with pos 15 afterwards adds 4.
                    case TokenType.OpenBlock:
                        if (parameters)
                        {
                            TokenizerParseContext pc = new TokenizerParseContext(parseContext, pos);
                            pc.Document = new Document();
                            parameter = new Parameter();
                            parameter.Index = token.pos;
                            if (!parseVariable(pc, code, ref pos)) return false;
                            parameter.Length = pos - parameter.Index;
                            parseContext.CurrentLength += pos - token.pos - token.length;
                            if (pc.Document.Items.Count > 0)
                            {
                                parameter.PlaceHolder = pc.Document.Items.First() as Placeholder;
                                parameter.Value = code.Substring(parameter.Index, parameter.Length);
                            }
                        }
                        else
                        {
                            setLastError("} erwartet. Variable nicht abgeschlossen.", code, pos);
                        }
                        break;
                    // '=' turns the text gathered so far into the parameter name, trimmed, and
                    // restarts the value.
                    case TokenType.Equal:
                        if (!parameters || parameter == null)
                        {
                            setLastError("= nicht erwartet.", code, pos);
                            break;
                        }
                        if (!string.IsNullOrEmpty(parameter.Name))
                        {
                            setLastError("= nicht erlaubt.", code, pos);
                        }
                        parameter.Name = (parameter.Value ?? "").Trim();
                        parameter.Value = null;
                        break;
                    // The first comma only switches into parameter mode. Each later comma stores
                    // the current parameter, or an empty one if none was started, so "{x,,b}" has
                    // an empty first parameter.
                    case TokenType.Comma:
                        if (parameters) placeHolder.Params.Add(parameter ?? new Parameter());
                        parameter = null;
                        parameters = true;
                        break;
                    case TokenType.EndOfString:
                        setLastError("} erwartet. Variable nicht abgeschlossen.", code, pos);
                        break;
                    default:
                        if (parameters)
                        {
                            if (parameter == null)
                            {
                                parameter = new Parameter();
                                parameter.Index = token.pos;
                            }
                            parameter.Value += token.s;
                            parameter.Length = token.pos + token.length - parameter.Index;
                        }
                        else if (token.type == TokenType.Spaces)
                        {
                            setLastError("Leerzeichen nicht erlaubt", code, pos);
                        }
                        else
                        {
                            placeHolder.Name += token.s;
                            placeHolder.Value += token.s;
                        }
                        break;

                }
                // The first recorded error ends the loop. The method still returns true, so
                // callers learn of the failure through lastError.
                if (!string.IsNullOrEmpty(lastError)) break;
                token = getNextToken(code, ref pos);
                parseContext.UpdatePosition(token);
            }
            // Stores the parameter after the last comma. An empty trailing one, as in "{x,}", is
            // not stored.
            if (parameter != null) placeHolder.Params.Add(parameter);
            placeHolder.Index = parseContext.CurrentPosition.Value;
            placeHolder.Length = parseContext.CurrentLength.Value;
            // A variable named $insert, in any case, becomes a Required SubStatement wrapping the
            // document returned by the Insert handler, rendered into Value. It bypasses AddItem.
            // Without an Insert handler it is added as an ordinary placeholder.
            if (Insert != null && placeHolder.Name.ToLower() == "$insert")
            {
                var doc = OnInsert(placeHolder);
                var ss = new SubStatement();
                ss.Document = doc;
                ss.Index = placeHolder.Index;
                ss.Length = placeHolder.Length;
                ss.Name = placeHolder.Name;
                ss.Value = doc.ToString();
                ss.Required = true;
                parseContext.Document.Items.Add(ss);
            }
            else
            {
                if (OnAddItem(placeHolder))
                {
                    parseContext.Document.Items.Add(placeHolder);
                }
            }

            parseContext.Clear();
            return true;
        }

        public event AddItemEvent AddItem;

        /// <summary>
        /// With no subscriber every item is accepted; otherwise the item is added only if the
        /// handler leaves Cancel false.
        /// </summary>
        protected virtual bool OnAddItem(Item item)
        {
            if (AddItem != null)
            {
                TokenizerEventArgs args = new TokenizerEventArgs();
                AddItem(this, item, args);
                return !args.Cancel;
            }
            return true;
        }

        /// <summary>
        /// Called only when Insert has a subscriber; Cancel on the args is not inspected.
        /// </summary>
        protected virtual Document OnInsert(Placeholder placeHolder)
        {
            TokenizerEventArgs args = new TokenizerEventArgs();
            return Insert(this, placeHolder, args);
        }

        /// <summary>
        /// Appends the rest of the line to the given context. The line break that ends it is
        /// consumed and not appended, so the enclosing block never sees it.
        /// </summary>
        protected virtual bool parseComment(TokenizerParseContext parseContext, string code, ref int pos)
        {
            Token token = getNextToken(code, ref pos);
            while (token.type != TokenType.EndOfLine && token.type != TokenType.EndOfString)
            {
                parseContext.Append(token);
                token = getNextToken(code, ref pos);
            }
            return true;
        }

        public event InsertEvent Insert;

        /// <summary>
        /// Reads tokens until endToken and consumes it. Literal tokens go to the pending text,
        /// which is flushed before each nested item so items keep source order. indent is true at
        /// the start of a line and turns false at the first non-space token, including a tab; it
        /// only affects IgnoreIndentSpaces. lastToken supports the comment rule below.
        /// </summary>
        protected virtual bool parseBlock(TokenizerParseContext parseContext, string code, ref int pos, TokenType endToken, out Token nextToken, bool indent)
        {
            nextToken = getNextToken(code, ref pos);
            Token lastToken = null;
            while (nextToken.type != endToken)
            {
                if (nextToken.type != TokenType.Spaces) indent = false;
                switch (nextToken.type)
                {
                    // "[...]" becomes a SubStatement whose span runs from '[' through ']': "[ab]"
                    // at offset 0 gives Index 0 and Length 4. A pipe run right after '[' marks it
                    // Exclusive and is consumed. Its items are parsed into a new Document before
                    // AddItem decides whether the group is kept.
                    case TokenType.OpenSquareBracket:
                        flushElements(parseContext);
                        TokenizerParseContext pc = new TokenizerParseContext(parseContext, pos);
                        pc.Document = new Document();
                        int index = pos - 1;
                        SubStatement substatemnt = new SubStatement();
                        substatemnt.Document = pc.Document;
                        if (peekNextToken(code, pos).type == TokenType.Score)
                        {
                            getNextToken(code, ref pos);
                            substatemnt.Exclusive = true;
                        }
                        if (!parseBlock(pc, code, ref pos, TokenType.ClosingSquareBracket, indent)) return false;
                        substatemnt.Index = index;
                        substatemnt.Length = pos - index;
                        if (OnAddItem(substatemnt))
                        {
                            parseContext.Document.Items.Add(substatemnt);
                        }
                        break;
                    // The span starts at the '{' with length 1, so the placeholder's Index covers
                    // its opening brace.
                    case TokenType.OpenBlock:
                        flushElements(parseContext);
                        parseContext.CurrentPosition = pos - 1;
                        parseContext.CurrentLength = 1;
                        if (!parseVariable(parseContext, code, ref pos)) return false;
                        break;
                    // Reached when the input ends before endToken; in the calls made from Parse
                    // this means an unclosed '[' group.
                    case TokenType.EndOfString:
                        setLastError(Texts.Format("{0} erwartet", new object[] { endToken.ToString() }), code, pos);
                        return false;
                    case TokenType.EndOfLine:
                        if (!IgnoreNewLine)
                        {
                            parseContext.Append(nextToken);
                        }
                        indent = true;
                        break;
                    case TokenType.Tab:
                        if (!IgnoreTab)
                        {
                            parseContext.Append(nextToken);
                        }
                        break;
                    // A slash run of exactly "//" or "///" starts a comment when IgnoreRemarks is
                    // off and the run opens the block or follows a space run. Otherwise the
                    // slashes stay literal text, and so does "////". The Comment's span includes
                    // the slashes but its text does not, and an empty comment adds no item.
                    case TokenType.Slash:
                        TokenizerParseContext pc2 = new TokenizerParseContext(parseContext, pos);
                        pc2.CurrentPosition = pos - nextToken.length;
                        pc2.CurrentLength = nextToken.length;
                        if (nextToken.s == "//" || nextToken.s == "///")
                        {
                            if (((lastToken == null) || lastToken.type == TokenType.Spaces) && !IgnoreRemarks)
                            {
                                flushElements(parseContext);
                                parseComment(pc2, code, ref pos);
                                if (pc2.CurrentText.Length > 0)
                                {
                                    Comment item = new Comment(pc2.CurrentText.ToString());
                                    item.Index = pc2.CurrentPosition.Value;
                                    item.Length = pc2.CurrentLength.Value;
                                    if (!OnAddItem(item)) break;
                                    parseContext.Document.Items.Add(item);

                                }
                                break;
                            }
                        }
                        parseContext.Append(nextToken);
                        break;
                    // A backslash drops itself and appends the next token literally, so "\[" or
                    // "\{" becomes text instead of opening a group or variable.
                    case TokenType.Backslash:
                        parseContext.Append(getNextToken(code, ref pos));
                        break;
                    // Indent spaces are dropped only with IgnoreIndentSpaces. ReduceMultipleSpaces
                    // replaces the text with one blank but keeps the token length, so the span
                    // still covers the original run.
                    case TokenType.Spaces:
                        if ((IgnoreIndentSpaces && indent)) break;
                        if (ReduceMultipleSpaces)
                        {
                            nextToken.s = " ";
                            parseContext.Append(nextToken); ;
                        }
                        else parseContext.Append(nextToken);
                        break;
                    default:
                        parseContext.Append(nextToken);
                        break;
                }
                lastToken = nextToken;
                nextToken = getNextToken(code, ref pos);

            }
            // Emits any text still pending when endToken is reached, so a block's trailing literal
            // is kept.
            flushElements(parseContext);
            return true;
        }

        #endregion
    }
}
