/*
 * Extracts locale texts from view markup by scanning tokens from the inherited tokenizer.
 * parseSourceCode starts parseView at position zero with a fresh ParseContext. parseView skips
 * ordinary markup, hands each SELTARIX identifier to the inherited parseLocale, and calls
 * parsePercentBlock on an opening "<%" that is not followed by "@". parsePercentBlock collects raw
 * token text up to "%>" and reparses that text with the inherited parseBlock. The methods share
 * one position passed by ref, so each leaves it just past what it consumed.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SELTARIX.Locale
{
    /// <summary>
    /// Parses view files with server code blocks, searching plain markup and &lt;% %&gt; blocks for
    /// SELTARIX locale calls.
    /// </summary>
    public class ViewFileParser : SourceFileParser
    {

        public ViewFileParser(string filename) : base(filename)
        {
            ThrowException = true;
        }

        /// <summary>
        /// Called with pos just after "&lt;%". Consumes tokens up to and including "%&gt;". Returns
        /// parseBlock's result, or false for an empty block, an exception inside parseBlock, or end
        /// of input.
        /// </summary>
        virtual protected bool parsePercentBlock(ParseContext parseContext, string code, ref int pos)
        {
            // Collects the code inside the block as plain text, so the outer token boundaries are
            // discarded before parseBlock reads it.
            var builder = new StringBuilder();
            var token = getNextToken(code, ref pos);
            while (true)
            {
                switch (token.type)
                {
                    case TokenType.EndOfString:
                        // Unless it throws, the block ends here unparsed.
                        setLastError("Unexpected end of string", code, pos);
                        return false;
                    case TokenType.Percent:
                        // % ?
                        if (peekNextToken(code, pos).type == TokenType.Larger) // >
                        {
                            getNextToken(code, ref pos);
                            // Parse built text, if we have anything.
                            if (builder.Length > 0)
                            {
                                // builderPos indexes into the collected text, not into code, so
                                // reparsing never moves the outer pos.
                                var builderPos = 0;
                                try
                                {
                                    return parseBlock(parseContext, builder.ToString(), ref builderPos, TokenType.EndOfString);
                                }
                                catch
                                {
                                    // Ignore
                                    return false;
                                }

                            }
                            else
                            {
                                return false;
                            }
                        }
                        // A lone % not followed by > belongs to the code, for example a modulo
                        // operator, so it is kept in the collected text.
                        builder.Append(token.s);
                        break;
                    default:
                        builder.Append(token.s);
                        break;
                }

                token = getNextToken(code, ref pos);
            }
        }

        /// <summary>
        /// Walks markup until endToken. Only the SELTARIX identifier and "&lt;%" are acted on. All
        /// other tokens are skipped.
        /// </summary>
        virtual protected bool parseView(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            var token = getNextToken(code, ref pos);
            // The caller passes EndOfString, so the whole file is walked. The method returns true
            // even when parseLocale or a percent block failed.
            while (token.type != endToken)
            {
                switch (token.type)
                {
                    case TokenType.LetterOrDigit:
                        if (token.IsEqual("SELTARIX"))
                        {
                            // Parse
                            parseLocale(parseContext, code, ref pos);
                        }
                        break;
                    case TokenType.Smaller:
                        // <
                        if (isNextToken(code, ref pos, TokenType.Percent, false)) // %
                        {
                            // A peek leaves pos unchanged, so the tokens of a "<%@" directive are
                            // then walked as ordinary markup.
                            var token2 = peekNextToken(code, pos);
                            if (token2.type != TokenType.At) // Skip tokens like <%@
                            {
                                // <%
                                parsePercentBlock(parseContext, code, ref pos);
                            }
                        }
                        break;
                }

                token = getNextToken(code, ref pos);
            }

            return true;
        }

        override protected bool parseSourceCode(string code)
        {
            // Any file containing the //NOTX marker anywhere is skipped whole and counted as a
            // success.
            if (code.Contains("//NOTX"))
            {
                // Skip
                return true;
            }
            var pos = 0;
            var parseContext = new ParseContext(pos);
            var result = parseView(parseContext, code, ref pos, TokenType.EndOfString);
            return result;
        }
    }
}
