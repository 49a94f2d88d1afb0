/*
 * Markup element for embedded content with a source address, media type, width and height.
 */
using System;

namespace SELTARIX.Library.Markup
{
    public class Embed : Element
    {
        public Uri Source { get; set; }

        public string Type { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
