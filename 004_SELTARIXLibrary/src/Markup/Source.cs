/*
 * Markup element naming a media source by address and type.
 */
using System;

namespace SELTARIX.Library.Markup
{
    public class Source : Element
    {
        public Uri Src { get; set; }

        public string Type { get; set; }
    }
}
