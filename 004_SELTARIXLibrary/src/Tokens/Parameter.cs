/*
 * Token item carrying a value, an optional prefix and a Placeholder, all set through properties
 * after construction.
 */
using System;

namespace SELTARIX.Library.Tokens
{
    public class Parameter : Item
    {
        public Parameter()
        {
        }

        public String Value
        {
            get;
            set;
        }

        public String Prefix
        {
            get;
            set;
        }
		
        public Placeholder PlaceHolder
        {
            get;
            set;
        }
    }
}
