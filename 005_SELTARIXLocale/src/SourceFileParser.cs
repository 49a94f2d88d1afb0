/*
 * Declares SourceFileParser, which only passes the filename to its base, plus two enums. TokenType
 * lists the token categories that the view parser compares token.type against.
 */
using System;

namespace SELTARIX.Locale
{
    public enum TextQuantifier { Single, Multiple, None }

    /// <summary>
    /// The C# source parser; the tokenizer and locale extraction are RazorSourceFileParser's.
    /// </summary>
    public class SourceFileParser : RazorSourceFileParser
    {
        public SourceFileParser(string filename) : base(filename) { }
    }

    /// <summary>
    /// Values are tested in pairs by the view parser: for example, Smaller followed by Percent
    /// marks the opening "&lt;%" of a server block.
    /// </summary>
    public enum TokenType
    {
        None
        , LetterOrDigit
        , OpenBracket
        , ClosingBracket
        , OpenSquareBracket
        , ClosingSquareBracket
        , OpenBlock
        , ClosingBlock
        , Spaces
        , Point
        , Comma
        , Plus
        , Minus
        , SlashOrStar
        , QuotationMarks
        , Others
        , Semicolon
        , EndOfLine
        , EndOfString
        , Sharp
        , Equal
        , Underscore
        , Backslash
        , At
        , Apostrophe
        , Smaller
        , Larger
        , Percent
        , Colon
        , Ampersand
    }

}
