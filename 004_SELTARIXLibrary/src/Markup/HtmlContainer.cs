/*
 * Markup element that carries raw HTML as a string; the StringBuilder constructor copies the
 * builder's current contents, so later appends to it do not show.
 */
using System.Text;

namespace SELTARIX.Library.Markup
{
    public class HtmlContainer : Element
    {
        public HtmlContainer(){ }

        public HtmlContainer(string source)
        {
            this.Source = source;
        }

        public HtmlContainer(StringBuilder source)
        {
            this.Source = source.ToString();
        }

        public string Source { get; set; }
    }
}
