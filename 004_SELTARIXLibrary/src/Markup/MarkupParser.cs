/*
 * Turns a wiki-style markup string into a Document tree of elements: text runs, headlines, lists,
 * tables, links and pictures. Parse normalizes line endings and passes the whole string to
 * parseBlock, a recursive loop that reads tokens and hands off to parseList, parseTableRow,
 * parseLink and tryParsePicture; each of these advances the shared position passed by ref. Plain
 * characters collect in the context's CurrentText buffer, and flushElements turns them into a Text
 * element; it must run before any structural element is added so text keeps its order. Bold,
 * italic and underline come from child contexts that write into the same element with a flag set.
 * After parsing, setParents links every node to its container, and HasMarkup and Truncate reuse
 * the same parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELTARIX.Library.Tokens;
using SELTARIX.Library.Extensions;

namespace SELTARIX.Library.Markup
{
    #region "Model"

    /// <summary>
    /// Markup Parser
    /// </summary>
    public class MarkupParser : Parser
    {
        #region Methods

        /// <summary>
        /// Emits the buffered plain text as one Text node with the context's current Bold, Italic,
        /// Underlined and LineThrough flags, then empties the buffer. With an empty buffer nothing
        /// is added, so calling it again right away adds no empty nodes.
        /// </summary>
        protected void flushElements(MarkupParseContext parseContext)
        {
            if (parseContext.CurrentText.Length == 0)
            {
                return;
            }

            parseContext.Element.Elements.Add(
                new Markup.Text()
                {
                    Value = parseContext.CurrentText.ToString(),
                    Bold = parseContext.Bold,
                    Italic = parseContext.Italic,
                    Underlined = parseContext.Underlined,
                    LineThrough = parseContext.LineThrough
                });

            parseContext.CurrentText.Clear();
        }

        protected bool parseTableRow(MarkupParseContext parseContext, string code, ref int pos, SELTARIX.Library.Tokens.Token token)
        {
            // A row joins the table that is the container's last child, so consecutive table lines
            // build one table; any other last child starts a new table.
            var table = parseContext.Element.Elements.LastOrDefault() as Table;

            if (table == null)
            {
                table = new Table();
                parseContext.Element.Elements.Add(table);
            }

            var row = new TableRow();

            table.Elements.Add(row);

            var nextToken = token;

            // Each score token opens a cell whose content is parsed up to the next score, and that
            // closing score is reused to open the next cell. For "| a | b |" the first score opens
            // a, the second closes a and opens b, and since no score follows the third, the next
            // token is read and the loop ends, so the trailing score adds no empty cell.
            while (nextToken.type != TokenType.EndOfLine && nextToken.type != TokenType.EndOfString)
            {
                if (nextToken.type == TokenType.Score)
                {
                    // A doubled score such as "||" on any cell marks the whole row as a header
                    // row, which the writer renders with th instead of td.
                    if (nextToken.s.Length > 1)
                    {
                        row.Headline = true;
                    }

                    var col = new TableCol();
                    row.Elements.Add(col);

                    // The cell gets its own context aimed at the new TableCol, so its text and
                    // nested elements land inside the cell instead of the row's container.
                    var colParseContext = new MarkupParseContext(parseContext, pos, col);

                    if (!parseBlock(colParseContext, code, ref pos, TokenType.Score, out nextToken))
                    {
                        return false;
                    }

                    // findTokenInLine looks ahead from pos without consuming; when no further
                    // score exists on this line, the closing score was the last one, so the next
                    // token is read to reach the line end.
                    if (findTokenInLine(code, pos, TokenType.Score) == null)
                    {
                        nextToken = getNextToken(code, ref pos);
                    }
                }
                else
                {
                    // Tokens that do not open a cell, such as spaces after the last score, are
                    // consumed and dropped until the line ends.
                    nextToken = getNextToken(code, ref pos);
                }
            }

            return true;
        }

        /// <summary>
        /// Handles one list line whose leading markers give its depth, # for ordered and * for
        /// unordered, so "*# x" puts x in an ordered list nested inside an unordered one.
        /// </summary>
        protected bool parseList(MarkupParseContext parseContext, string code, ref int pos, SELTARIX.Library.Tokens.Token token)
        {
            Element currentList = null;

            var parentList = parseContext.Element;
            int level = 0;

            while (true)
            {
                // Each marker reuses the parent's last child when it is a list of the matching
                // kind, which is how consecutive lines with the same marker join one list.
                if (token.type == TokenType.Sharp)
                {
                    currentList = parentList.Elements.LastOrDefault() as Markup.OrderedList;
                }
                else
                {
                    currentList = parentList.Elements.LastOrDefault() as Markup.UnorderedList;
                }

                if (currentList == null)
                {
                    if (token.type == TokenType.Sharp)
                    {
                        currentList = new Markup.OrderedList();
                    }
                    else
                    {
                        currentList = new Markup.UnorderedList();
                    }

                    // Below the top level a new list is nested inside the parent list's last
                    // child, normally its last ListItem; at the top level, or while the parent
                    // list is still empty, it is appended directly.
                    if (parentList.Elements.Count > 0 && parentList is List)
                    {
                        parentList.Elements.Last().Elements.Add(currentList);
                    }
                    else
                    {
                        parentList.Elements.Add(currentList);
                    }

                }

                parentList = currentList;

                // Peeks without consuming; any token other than another marker ends the prefix,
                // leaving currentList as the list at the deepest level.
                if (peekNextToken(code, pos).type != TokenType.Sharp && peekNextToken(code, pos).type != TokenType.Star)
                {
                    break;
                }

                token = getNextToken(code, ref pos);

                level++;
            }            

            var li = new Markup.ListItem();
            currentList.Elements.Add(li);

            // Spaces between the markers and the item text are dropped so the item does not start
            // with whitespace.
            while (peekNextToken(code, pos).type == TokenType.Spaces)
            {
                getNextToken(code, ref pos);
            }

            var liParseContext = new MarkupParseContext(parseContext, pos, li);

            // The item's content runs to the end of the line in its own context, so its text and
            // inline formatting land inside the ListItem.
            if (!parseBlock(liParseContext, code, ref pos, TokenType.EndOfLine))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tries to read a picture after a token starting with "!", in the form
        /// !source|name=value,name=value!. All reading happens on the copy newpos, so on any
        /// failure pos is untouched and the caller keeps the "!" as text.
        /// </summary>
        protected bool tryParsePicture(MarkupParseContext parseContext, string code, ref int pos)
        {
            string value = "";
            string option = "";

            var newpos = pos;

            var token = getNextToken(code, ref newpos);
            var prev = token;

            // The source must start with a letter or digit, so "! " or "!!" never become pictures.
            if (token.type != TokenType.LetterOrDigit)
            {
                return false;
            }

            var p = new Picture();

            // prev trails one token behind so the closing check can reject a "!" preceded by
            // spaces.
            while (token.type != TokenType.Score && token.s != "!" && token.type != TokenType.EndOfLine && token.type != TokenType.EndOfString)
            {
                value += token.s;
                prev = token;
                token = getNextToken(code, ref newpos);
            }
            p.Source = value;

            if (token.type == TokenType.Score)
            {
                token = getNextToken(code, ref newpos);

                bool ok;

                // Options are name=value pairs separated by commas. For
                // "!a.png|width=120,alt=Logo!" the loop reads width and parses 120 into Width,
                // sees the comma, skips spaces, repeats for alt, then stops at the "!".
                do
                {
                    ok = false;
                    while (token.type != TokenType.Score && token.s != "!" && token.type != TokenType.EndOfLine && token.type != TokenType.EndOfString && token.type != TokenType.Equal)
                    {
                        option += token.s;
                        prev = token;
                        token = getNextToken(code, ref newpos);
                    }

                    if (token.type == TokenType.Equal)
                    {
                        token = getNextToken(code, ref newpos);

                        value = "";

                        while (token.type != TokenType.Score && token.s != "!" && token.type != TokenType.EndOfLine && token.type != TokenType.EndOfString && token.type != TokenType.Comma)
                        {
                            value += token.s;
                            prev = token;
                            token = getNextToken(code, ref newpos);
                        }

                        // Unknown names are read and ignored; width and height keep their old
                        // value when the text is not a number or does not fit a short, such as
                        // 40000.
                        switch (option)
                        {
                            case "width":
                                short width;
                                if (short.TryParse(value, out width))
                                {
                                    p.Width = width;
                                }
                                break;
                            case "height":
                                short height;
                                if (short.TryParse(value, out height))
                                {
                                    p.Height = height;
                                }
                                break;
                            case "alt":
                                p.Alt = value;
                                break;
                            case "stretch":
                                p.Stretch = value;
                                break;
                        }

                        // Cleared so the next pair's name is built from scratch; in C#, appending
                        // to a null string yields just the appended text.
                        option = null;

                        if (token.type == TokenType.Comma)
                        {
                            token = getNextNonSpacesToken(code, ref newpos);

                            ok = true;
                        }
                    }
                    else
                    {
                        // Text after the score without "=" becomes alt text, so "!a.png|A logo!"
                        // sets Alt to "A logo" and ends the option loop.
                        p.Alt = option;
                    }
                } while (ok);
            }

            // The picture only counts when it is closed by "!" directly after non-space content;
            // unclosed or space-padded forms are rejected.
            if (token.s != "!" || prev.type == TokenType.Spaces)
            {
                return false;
            }

            // The consumed tokens are committed only here, and the pending text is flushed first
            // so it comes before the picture.
            pos = newpos;

            flushElements(parseContext);
            parseContext.Element.Elements.Add(p);

            return true;
        }

        /// <summary>
        /// Reads a link after "[" in the form [text|address|target], collecting score-separated
        /// segments up to "]" or the end of the line. Empty segments are dropped, so "[|/a]" yields
        /// just "/a".
        /// </summary>
        protected bool parseLink(MarkupParseContext parseContext, string code, ref int pos)
        {
            int posOrg = pos;

            var aparam = new List<string>();

            string value = "";

            var next = getNextToken(code, ref pos);

            while (next.type != TokenType.EndOfLine && next.type != TokenType.EndOfString && next.type != TokenType.ClosingSquareBracket)
            {
                if (next.type == TokenType.Score)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        aparam.Add(value);
                    }
                    value = "";
                }
                else
                {
                    value += next.s;
                }
                next = getNextToken(code, ref pos);
            }

            if (!string.IsNullOrEmpty(value))
            {
                aparam.Add(value);
            }

            if (aparam.Count > 0)
            {
                // A single segment serves as both text and address, and a third becomes the
                // target; "[Home|/index|_blank]" gives text Home, Source /index and Target _blank.
                var source = aparam.Count > 1 ? aparam[1] : aparam[0];
                var target = aparam.Count > 2 ? aparam[2] : null;

                // Only addresses with these case-insensitive prefixes make a link. Anything else
                // restores pos, so the caller keeps "[" as literal text and re-reads the rest as
                // ordinary tokens.
                if (source.ToLower().StartsWith("http://")
                    || source.ToLower().StartsWith("https://")
                    || source.ToLower().StartsWith("mailto:")
                    || source.ToLower().StartsWith("phone:")
                    || source.ToLower().StartsWith("/"))
                {
                    flushElements(parseContext);

                    var href = new Href();
                    href.Elements.AddText(aparam[0]);
                    href.Source = source;
                    href.Target = target;

                    parseContext.Element.Elements.Add(href);

                    return true;
                }
            }
            pos = posOrg;
            return false;
        }

        protected bool isSpaceOrLF(SELTARIX.Library.Tokens.Token token)
        {
            // A null token counts as a boundary, so a marker at the very start of a block behaves
            // like one after a space.
            return token == null || token.type == TokenType.Spaces || token.type == TokenType.EndOfLine || token.type == TokenType.EndOfString;
        }

        /// <summary>
        /// Overload for callers that do not need the token that ended the block.
        /// </summary>
        protected virtual bool parseBlock(MarkupParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            SELTARIX.Library.Tokens.Token actual = null;

            return parseBlock(parseContext, code, ref pos, endToken, out actual);
        }

        /// <summary>
        /// Parses tokens into parseContext.Element until endToken or the end of input, whichever
        /// comes first. It reports the ending token through nextToken, which table cells use to
        /// open the next cell. It returns false only when a nested list or table parse fails.
        /// </summary>
        protected virtual bool parseBlock(MarkupParseContext parseContext, string code, ref int pos, TokenType endToken, out SELTARIX.Library.Tokens.Token nextToken)
        {
            nextToken = getNextToken(code, ref pos);

            // Checked only on a block's first token: "@html" turns everything from the first
            // non-space token after it to the end of the whole input into one raw HtmlContainer.
            if (nextToken.type == TokenType.At && peekNextToken(code, pos).s == "html")
            {
                getNextToken(code, ref pos);

                nextToken = getNextNonSpacesToken(code, ref pos);

                var container = new HtmlContainer(code.Substring(nextToken.pos));

                parseContext.Element.Elements.Add(container);

                return true;
            }

            SELTARIX.Library.Tokens.Token prev = null;

            // The end token is compared before the switch, so inside a table cell a score ends the
            // cell and never starts a nested row.
            while (nextToken.type != endToken)
            {
                int d;
                MarkupParseContext forParseContext;
                switch (nextToken.type)
                {
                    case TokenType.OpenSquareBracket:
                        if (!parseLink(parseContext, code, ref pos))
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }
                        break;

                    // Any score token starts a table row, not only one at the beginning of a line.
                    case TokenType.Score:
                        flushElements(parseContext);

                        if (!parseTableRow(parseContext, code, ref pos, nextToken))
                        {
                            return false;
                        }

                        break;
                    case TokenType.EndOfLine:

                        // Only an end-of-line token whose text is exactly "\r" produces a break,
                        // and only when the context does not ignore line breaks. The break is left
                        // out right after a headline or list, since those already end at the line
                        // end.
                        if (nextToken.s == "\r" && !parseContext.IgnoreLinebreaks)
                        {
                            flushElements(parseContext);

                            if (!(parseContext.Element.Elements.LastOrDefault() is Markup.Headline)
                                && !(parseContext.Element.Elements.LastOrDefault() is Markup.List))
                            {
                                parseContext.Element.Elements.Add(new Markup.LineBreak());
                            }
                        }
                        break;

                    case TokenType.Slash:
                        // A double slash "//" forces a line break in the middle of a line; a
                        // single slash stays text.
                        if (nextToken.s == "//")
                        {
                            flushElements(parseContext);

                            parseContext.Element.Elements.Add(new Markup.LineBreak());
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }

                        break;

                    case TokenType.Sharp:

                        // # begins an ordered list only at the start of a block or right after a
                        // line end.
                        if (prev == null || prev.type == TokenType.EndOfLine)
                        {
                            if (!parseList(parseContext, code, ref pos, nextToken))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }

                        break;

                    case TokenType.Underscore:
                        // Italic needs a boundary before it (space, line end or block start) and a
                        // letter or digit after it, so an underscore inside a word such as my_var
                        // stays literal. The child context writes into the same element with
                        // Italic set, up to the next underscore or the end of input.
                        if (isSpaceOrLF(prev) && peekNextToken(code, pos).type == TokenType.LetterOrDigit)
                        {
                            flushElements(parseContext);

                            forParseContext = new MarkupParseContext(parseContext, pos, parseContext.Element);
                            forParseContext.Italic = true;

                            if (!parseBlock(forParseContext, code, ref pos, TokenType.Underscore))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }
                        break;
                    case TokenType.Star:
                        // The buffer is flushed before it is known whether the star is markup, so
                        // even a literal star splits the surrounding text into separate Text
                        // nodes.
                        flushElements(parseContext);

                        if (prev == null || prev.type == TokenType.EndOfLine)
                        {
                            // At a line start, a star followed by a space, another star or a # is
                            // a list marker; "*bold*" at a line start falls through to bold.
                            if (peekNextToken(code, pos).type == TokenType.Spaces || peekNextToken(code, pos).type == TokenType.Star || peekNextToken(code, pos).type == TokenType.Sharp)
                            {
                                if (!parseList(parseContext, code, ref pos, nextToken))
                                {
                                    return false;
                                }
                                break;
                            }
                        }

                        // Unlike underscore and plus, bold has no boundary check before the star,
                        // so "a*b*" makes b bold; a following minus also opens bold.
                        if (peekNextToken(code, pos).type == TokenType.LetterOrDigit
                            || peekNextToken(code, pos).type == TokenType.Minus)
                        {
                            forParseContext = new MarkupParseContext(parseContext, pos, parseContext.Element);
                            forParseContext.Bold = true;

                            if (!parseBlock(forParseContext, code, ref pos, TokenType.Star))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }

                        break;

                    case TokenType.Plus:
                        // Underlining follows the same boundary rule as italic and runs to the
                        // next plus.
                        if (isSpaceOrLF(prev) && peekNextToken(code, pos).type == TokenType.LetterOrDigit)
                        {
                            flushElements(parseContext);

                            forParseContext = new MarkupParseContext(parseContext, pos, parseContext.Element);
                            forParseContext.Underlined = true;

                            if (!parseBlock(forParseContext, code, ref pos, TokenType.Plus))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }

                        break;

                    case TokenType.Others:
                        // A token beginning with "!" may open a picture; when tryParsePicture
                        // fails, the token is kept as text.
                        if (nextToken.s.StartsWith("!"))
                        {
                            if (!tryParsePicture(parseContext, code, ref pos))
                            {
                                parseContext.CurrentText.Append(nextToken.s);
                            }
                        }
                        else
                        {
                            parseContext.CurrentText.Append(nextToken.s);
                        }

                        break;

                    default:

                        // d is a lookahead copy of pos, so an "h1" not followed by ". " consumes
                        // nothing beyond the token itself.
                        d = pos;

                        // A headline needs h1 to h6 in either case, then a point, then spaces, as
                        // in "H3. Title". The digit after the letter gives Index 3, and the rest
                        // of the line is parsed into the headline as its children.
                        if(nextToken.s.ToUpper() == "H1" 
                            || nextToken.s.ToUpper() == "H2"
                            || nextToken.s.ToUpper() == "H3"
                            || nextToken.s.ToUpper() == "H4"
                            || nextToken.s.ToUpper() == "H5"
                            || nextToken.s.ToUpper() == "H6"
                            )
                        {
                            var next1 = getNextToken(code, ref d);

                            if (next1.type == TokenType.Point)
                            {
                                var next2 = getNextToken(code, ref d);

                                if (next2.type == TokenType.Spaces)
                                {
                                    pos = d;

                                    flushElements(parseContext);

                                    var headline = new Markup.Headline();
                                    headline.Index = Convert.ToInt16(nextToken.s.Substring(1, 1));

                                    parseContext.Element.Elements.Add(headline);

                                    var headlineParseContext = new MarkupParseContext(parseContext, pos, headline);

                                    if (!parseBlock(headlineParseContext, code, ref pos, TokenType.EndOfLine))
                                    {
                                        return false;
                                    }

                                    break;
                                }
                            }
                        }

                        parseContext.CurrentText.Append(nextToken.s);

                        break;
                }

                prev = nextToken;

                nextToken = getNextToken(code, ref pos);

                // The end of input stops the loop even when endToken differs, so an unclosed bold
                // or italic run simply ends with the text.
                if (nextToken.type == TokenType.EndOfString)
                {
                    break;
                }
            }

            // Emits any text still buffered when the block ends, with this context's formatting.
            flushElements(parseContext);

            return true;
        }

        /// <summary>
        /// Sets Parent on every node recursively. HtmlWriter reads a TableCol's Parent to choose th
        /// or td, so trees must pass through here before rendering.
        /// </summary>
        protected void setParents(Element element)
        {
            foreach (var i in element.Elements)
            {
                i.Parent = element;
                setParents(i);
            }
        }

        public Document Parse(string code)
        {
            int pos = 0;

            if (code == null)
            {
                return null;
            }

            // MaxLength comes from the base Parser; null input returns null instead of throwing.
            if (code.Length > MaxLength)
            {
                throw new Exception("Too much text to parse: " + code.Length);
            }

            // Normalizes mixed line endings: every Environment.NewLine first becomes "\n", then
            // every "\n" becomes Environment.NewLine. Where that is "\r\n", "a\r\nb\nc" turns into
            // "a\r\nb\r\nc"; a lone "\r" is left alone.
            code = code.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine);

            var parseContext = new MarkupParseContext(pos);

            // The result of parseBlock is ignored, so a failed nested parse still returns whatever
            // was built up to that point.
            parseBlock(parseContext, code, ref pos, TokenType.EndOfString);

            setParents(parseContext.Document);

            return parseContext.Document;
        }

        /// <summary>
        /// Reports whether the text parses into anything beyond plain text, using the same parse as
        /// Parse but without the length check.
        /// </summary>
        public bool HasMarkup(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            int pos = 0;

            code = code.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine);

            var parseContext = new MarkupParseContext(pos);

            parseBlock(parseContext, code, ref pos, TokenType.EndOfString);

            setParents(parseContext.Document);

            if (parseContext.Document.Elements.Count == 0)
            {
                return false;
            }

            // A document made of a single Text element counts as having no markup, whatever its
            // formatting flags.
            if (parseContext.Document.Elements.Count <= 1 && parseContext.Document.Elements.First() is SELTARIX.Library.Markup.Text)
            {
                return parseContext.Document.Elements.Any(m=>m is HtmlContainer);
            }

            return true;
        }

        /// <summary>
        /// Truncates the content of the markup
        /// </summary>
        /// <param name="markup"></param>
        /// <param name="length"></param>
        /// <param name="elip"></param>
        /// <returns></returns>
        public static Document Truncate(string markup, int length, string elip = null)
        {
            var parser = new MarkupParser();

            // Line ends become spaces before parsing, so the result holds no line breaks from the
            // source.
            var document = parser.Parse(markup.Replace(Environment.NewLine, " "));

            // Raw HTML cannot be cut by character count, so such input yields null.
            if (document.AllElements.Any(m=>m is HtmlContainer))
            {
                return null;
            }

            // Flatten walks the whole tree and collects every Text, including headlines, since
            // Headline derives from Text.
            var allTexts = document.Flatten<Element>(v => v.Elements).Where(m => m is SELTARIX.Library.Markup.Text).Cast<SELTARIX.Library.Markup.Text>().ToList();

            var actual = 0;

            var truncated = false;

            // Counts characters across non-empty texts in document order. With length 10 and texts
            // "Hello " and "world!", the first adds 6 and the second would reach 12, so it is cut
            // to "worl" and every later text is dropped.
            foreach (var t in allTexts.Where(m => !string.IsNullOrEmpty(m.Value)).ToList())
            {
                if (actual >= length)
                {
                    allTexts.Remove(t);
                    truncated = true;
                }
                else if (actual + t.Value.Length > length)
                {
                    t.Value = t.Value.Substring(0, length - actual);
                    truncated = true;
                    actual = length;
                }
                else
                {
                    actual += t.Value.Length;
                }
            }

            // The result is rebuilt flat: each remaining text becomes a plain Text holding only
            // its value, so formatting, links, lists and tables are lost.
            document.Elements.Clear();

            foreach (var t in allTexts)
            {
                t.Elements.Clear();
                document.Elements.Add(new SELTARIX.Library.Markup.Text() { Value = t.Value });
            }

            // The ellipsis is added only when something was actually cut.
            if (truncated && elip != null)
            {
                document.Elements.Add(
                    new SELTARIX.Library.Markup.Text()
                    {
                        Value = elip
                    });
            }


            return document;
        }

        #endregion
    }

    #endregion

}
