namespace SELTARIX.Locale
{
    /// <summary>
    /// Token 를 나타내는 Class.
    /// </summary>
    public class Token
    {
        public TokenType type;
        //Token 이 시작한 위치.
        public int pos;
        //Token 의 길이. string 의 경우 " 를 포함한다.
        public int length;
        //Token 의 실제 표현 문자열. 파일 문자열이랑은 다를 수 있다.
        //Ex) " AB""C "
        public string s;

        //Member method, field.
        public string context;
        public string Context
        {
            set { context = value; }
            get { return context; }
        }
        public Token()
        {
            Clear();
        }
        public override string ToString()
        {
            return s;
        }
        /// <summary>
        /// Ignores case using the current culture, so "Text" matches "TEXT".
        /// </summary>
        public bool IsEqual(string s)
        {
            return string.Compare(s, this.s, true) == 0;
        }
        /// <summary>
        /// Returns false for an empty array and true on the first case-insensitive match.
        /// </summary>
        public bool IsEqual(string[] s)
        {
            foreach( var str in s)
            {
                if ( string.Compare(str, this.s, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves context untouched. s becomes "" rather than null, so ToString returns "" right
        /// after this.
        /// </summary>
        public void Clear()
        {
            type = TokenType.None;
            pos = 0;
            length = 0;
            s = "";
        }
    }
}
