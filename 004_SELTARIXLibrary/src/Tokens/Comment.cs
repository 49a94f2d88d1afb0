/*
 * Token item holding comment text whose ToString returns null, not the text.
 */
using System;

namespace SELTARIX.Library.Tokens
{
    public class Comment : Item
    {
        public Comment(String value)
        {
            Value = value;
        }

        public override String ToString()
        {
            return null;
        }
    }
}
