using System;

namespace SELTARIX.Library.Tokens
{
    public class Token
    {
        public TokenType type;        //The context related to the token.
        public int pos;               //The position of the token.
        public int length;            //The length of the token.
        public string s;              //The code of the token.
        public string context;        //The context of the token such as the BEGIN / END region.

        public Token()
        {
            this.Clear();
        }

        public override string ToString()
        {
            // Gives "" after Clear.
            return s;
        }

        /// <summary>
        /// Case-insensitive, culture-aware comparison. A null argument equals only a null s, never
        /// "".
        /// </summary>
        public bool IsEqual(string s)
        {
            return (String.Compare(s, this.s, true) == 0);
        }

        /// <summary>
        /// True when any entry matches. An empty array gives false.
        /// </summary>
        public bool IsEqual(String[] s)
        {
            foreach (String _s in s)
            {
                if (String.Compare(_s, this.s, true) == 0) return true;
            }

            return false;
        }

        /// <summary>
        /// context is not reset, so it survives when a token is reused.
        /// </summary>
        public void Clear()
        {
            this.type = TokenType.None;
            this.pos = 0;
            this.length = 0;
            this.s = "";
        }

        public string Context
        {
            get { return context; }
            set { context = value; }
        }
    }
}
