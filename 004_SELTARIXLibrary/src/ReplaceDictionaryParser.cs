/*
 * Replaces known terms in a text with output from a caller-supplied Replace function. Each
 * source's content is a list of terms, one per line, and AddSource maps every lowercased term to
 * its ContentSource in words. Parse walks the text token by token through parseBlock and copies
 * unmatched tokens unchanged. Each matched term is passed to Replace in its original casing,
 * together with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELTARIX.Library.Tokens;

namespace SELTARIX.Library
{
    public class ReplaceDictionaryParser : Parser
    {
        public class ContentSource
        {
            public string Content { get; set; }
            public string Source { get; set; }
            public string FastSearchSource { get; set; }
            public ContentSource()
            {
            }
        }
        /// <summary>
        /// Keyed by the trimmed, lowercased term; when two sources list the same term, the source
        /// added last wins.
        /// </summary>
        protected Dictionary<string,ContentSource> words = new Dictionary<string,ContentSource>();
        public ReplaceDictionaryParser()
        {
        }

        public ReplaceDictionaryParser(params ContentSource[] sources)
        {
            construct(sources);
        }

        public ReplaceDictionaryParser(string src, params string[] sources)
        {
            foreach (var s in sources)
            {
                AddSource(new ContentSource() { Content = s, Source = src});
            }
        }

        public void construct(params ContentSource[] sources)
        {
            foreach (var s in sources)
            {
                AddSource(s);
            }
        }
        public void AddSource(string source, string content, string fastSearchSource)
        {
            AddSource(new ContentSource() { Content = content, Source = source,FastSearchSource = fastSearchSource});
        }
        private void AddSource(ContentSource source)
        {
            // Line endings are normalized to Environment.NewLine so the split below works for LF
            // and CRLF content alike, commas are dropped, and the lowered text is written back to
            // source.Content.
            source.Content = source.Content.ToLower().Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine).Replace(",", null);
            var ms = source.Content.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var m in ms)
            {
                words[m.Trim()] = source;
            }
        }

        protected virtual bool parseBlock(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            Token lt = getNextToken(code, ref pos);
            while (lt.type != endToken)
            {
                
                if (lt.type == TokenType.LetterOrDigit)
                {
                    // Lookups are case-insensitive; an unmatched token keeps its original text.
                    if (words.ContainsKey(lt.s.ToLower()))
                    {
                        
                        var source = words[lt.s.ToLower()];
                        
                        var newText = lt.s;

                        // Extends the match token by token while the longer text is still a term
                        // of the same Source: with "new" and "new york" from one source, "New
                        // York" is replaced as a whole. Trailing blanks are given back to the text.
                        while (words.ContainsKey((newText + peekNextToken(code,pos).s).Trim().ToLower()) && words[(newText + peekNextToken(code, pos).s).Trim().ToLower()].Source == source.Source)
                        {
                            newText += getNextToken(code,ref pos).s;
                        }
                        // Trailing whitespace taken in while extending is handed back by moving
                        // pos back, so it is read again as its own token and copied unchanged.
                        pos -= newText.Length - newText.TrimEnd().Length;
                        newText = newText.TrimEnd();
                      
                        parseContext.CurrentText.Append(Replace(newText,source));
                    }
                    else
                    {
                        parseContext.CurrentText.Append(lt.s);
                    }
                }
                else
                {
                    parseContext.CurrentText.Append(lt.s);
                }
                lt = getNextToken(code, ref pos);
                // Stops at the end of the input even when endToken is a different token type.
                if (lt.type == TokenType.EndOfString)
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Must be set before Parse runs on text that contains a term, since every match is passed
        /// through it.
        /// </summary>
        public Func<string,ContentSource, string> Replace;
        public class ParseContext : SELTARIX.Library.Tokens.ParseContext
        {
            public StringBuilder CurrentText = new StringBuilder();
            public ParseContext(int pos) : base(pos)
            {
            }
        }
        public string Parse(string code)
        {
            // With no terms there is nothing to replace, so the text is returned as given, without
            // line-ending normalization.
            if (words.Count == 0)
                return code;
            int pos = 0;
            code = code.Replace(Environment.NewLine, "\n").Replace("\n",Environment.NewLine);
            ThrowException = true;
            ParseContext pc = new ParseContext(pos);
            
            parseBlock(pc, code, ref pos, TokenType.EndOfString);
            
            return pc.CurrentText.ToString();
        }
    }
}
