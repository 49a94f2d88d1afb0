/*
 * Declares the tokenizer's event callbacks and the token kinds it distinguishes. AddItemEvent
 * reports an Item with TokenizerEventArgs, and InsertEvent receives a Placeholder and returns a
 * Document. TokenType names single characters or character classes such as LetterOrDigit, Spaces
 * and EndOfString, starting with None as 0.
 */
namespace SELTARIX.Library.Tokens
{
	public delegate void AddItemEvent
		(object sender, Item item, TokenizerEventArgs e);

	public delegate Document InsertEvent
		(object sender, Placeholder placeHolder, TokenizerEventArgs e);

	public enum TokenType
    {
        None,
        LetterOrDigit,
        OpenBracket,
        ClosingBracket,
        OpenSquareBracket,
        ClosingSquareBracket,
        OpenBlock,
        ClosingBlock,
        Spaces,
        Point,
        Comma,
        Plus,
        Minus,
        Tab,
        Slash,
        Star,
        QuotationMarks,
        Others,
        Semicolon,
        EndOfLineR,
        EndOfLine,
        EndOfString,
        Sharp,
        Equal,
        Underscore,
        Backslash,
        At,
        Apostrophe,
        Smaller,
        Larger,
        Percent,
        Colon,
        Ampersand,
        Score,
        Question,
        Tilde,
        ExclamationMark
    }
}
