namespace SELTARIX.Library.Tokens
{
	/// <summary>
	/// Reads tokens from strings.
	/// </summary>
	public class StringTokenizer : Tokenizer
  {
    /// <summary>
    /// Position through code.
    /// </summary>
    protected int pos;

    /// <summary>
    /// The code we're tokenizing.
    /// </summary>
    protected string code;

    /// <summary>
    /// Position through the code.
    /// </summary>
    public int Pos
    {
      get
      {
        return pos;
      }
    }

		/// <summary>
		/// The code we're tokenizing.
		/// </summary>
		public string Code
    {
      get
      {
        return code;
      }
    }


		/// <summary>
		/// Initializes a new instance of the <see cref="StringTokenizer"/> class.
		/// </summary>
		/// <param name="code">The code.</param>
		public StringTokenizer(string code)
    {
      // The position starts at zero, the start of the code.
      this.code = code;
    }

    /// <summary>
    /// Reads the next token.
    /// </summary>
    public Token GetNextToken()
    {
      // The position is passed by reference, so the helper advances it past the token read.
      return getNextToken(code, ref pos, false);
    }

		/// <summary>
		/// Reads token of designated type or return null.
		/// </summary>
		/// <param name="oneChar">if set to <c>true</c> [one character].</param>
		/// <param name="type">The type.</param>
		/// <param name="setError">if set to <c>true</c> [set error].</param>
		public Token GetNextToken(bool oneChar, TokenType type, bool setError = true)
    {
      return getNextToken(code, ref pos, oneChar, type, setError);
    }

		/// <summary>
		/// Gets the next token but does not change the reading position.
		/// </summary>
		public Token PeekNextToken()
    {
      // The position is passed by value, so the helper cannot move it, and the next GetNextToken
      // call returns this same token.
      return peekNextToken(code, pos);
    }

    public bool JumpOverNextToken(TokenType type, bool setError = true)
    {
      // Passed by reference, so skipping the token moves the reading position.
      return jumpOverNextToken(code, ref pos, type, setError);
    }
  }
}
