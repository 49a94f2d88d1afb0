/*
 * Markup link element with a target address and an optional Target value. Each constructor with
 * arguments stores the address as a string and adds one text child to Elements, which is the
 * address itself when no separate text is given.
 */
using System;

namespace SELTARIX.Library.Markup
{
    public class Href : Element
    {
        /// <summary>
        /// Adds no text child and leaves Source null.
        /// </summary>
        public Href(){ }

        public Href(Uri source)
        {
            this.Source = source.ToString();
            Elements.AddText(source.ToString());
        }

        public Href(string source)
        {
            this.Source = source;
            Elements.AddText(source.ToString());
        }

        public Href(Uri source, string text)
        {
            this.Source = source.ToString();
            Elements.AddText(text);
        }

        public Href(string source, string text)
        {
            this.Source = source;
            Elements.AddText(text);
        }

        public string Source { get; set; }

        public string Target { get; set; }
    }
}
