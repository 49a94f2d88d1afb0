/*
 * Holds a parse position and a region stack; currentRegion starts null, and the second constructor
 * copies nothing from the context.
 */
using System;
using System.Collections.Generic;

namespace SELTARIX.Library.Tokens
{
    public class ParseContext
    {
        public int Pos = 0;
        public Stack<String> currentRegion;

        public ParseContext(int pos)
        {
            Pos = pos;
        }

        public ParseContext(ParseContext context, int pos)
        {
            Pos = pos;
        }
    }
}
