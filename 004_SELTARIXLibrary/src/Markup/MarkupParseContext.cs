/*
 * Holds the state carried while markup is parsed: the Document being built, which the first
 * constructor also makes the current Element, the element receiving content, a buffer of pending
 * text and the active formatting flags.
 */
using System.Text;

namespace SELTARIX.Library.Markup
{
    public class MarkupParseContext : SELTARIX.Library.Tokens.ParseContext
    {
        public MarkupParseContext (int pos) : base (pos)
        {
            this.Document = new Document ();
            this.Element = this.Document;
        }

        /// <summary>
        /// A nested context shares the Document and targets the given element. Bold, Italic and
        /// Underlined carry over, while LineThrough, IgnoreLinebreaks and CurrentText start fresh.
        /// </summary>
        public MarkupParseContext (MarkupParseContext context, int pos, Element element) : base (pos)
        {
            this.Document = context.Document;
            this.Element = element;
            this.Bold = context.Bold;
            this.Italic = context.Italic;
            this.Underlined = context.Underlined;
        }

        public Document Document;		
        public Element Element;

        public StringBuilder CurrentText = new StringBuilder ();

        public bool Bold {
            get;
            set;
        }

        public bool IgnoreLinebreaks {
            get;
            set;
        }

        public bool Italic {
            get;
            set;
        }

        public bool Underlined {
            get;
            set;
        }

        public bool LineThrough {
            get;
            set;
        }
    }
}
