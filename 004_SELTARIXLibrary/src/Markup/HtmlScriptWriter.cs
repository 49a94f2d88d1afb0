/*
 * Turns a markup Document tree into an HTML string by walking each top-level element depth-first.
 * executeInt writes an element's opening tags, recurses into its children, then writes the closing
 * tags in reverse order. This keeps nested lists, items and headlines balanced in one shared
 * StringBuilder.
 */
using System.Net;
using System.Text;

namespace SELTARIX.Library.Markup
{
    public class HtmlScriptWriter
    {
        protected void executeInt(Element element, StringBuilder sb)
        {
            if (element is UnorderedList)
                sb.Append(("<ul>"));

            if (element is OrderedList)
                sb.Append(("<ol>"));

            if (element is ListItem)
                sb.Append(("<li>"));

            // Index gives the heading level, so a Headline with Index 2 becomes <h2>, then its
            // children, then the </h2> written after recursion.
            if (element is Headline)
                sb.Append(string.Format("<h{0}>", (element as Headline).Index));

            if (element is Text)
            {
                var text = element as Text;
                // Bold opens before italic and closes after it, which gives <b><i>text</i></b>.
                if (text.Bold)
                    sb.Append("<b>");
                if (text.Italic)
                    sb.Append("<i>");

                // Text is HTML-encoded before it is appended, so markup characters in Value
                // are rendered as literal text.
                sb.Append(WebUtility.HtmlEncode(text.Value));

                if (text.Italic)
                    sb.Append("</i>");
                if (text.Bold)
                    sb.Append("</b>");
            }

            // A LineBreak emits a self-closing <br/> and needs no closing step.
            if (element is LineBreak)
                sb.Append("<br/>");

            foreach (var child in element.Elements)
            {
                executeInt(child, sb);
            }

            if (element is Headline)
                sb.Append(string.Format("</h{0}>", (element as Headline).Index));

            if (element is ListItem)
                sb.Append(("</li>"));

            if (element is UnorderedList)
                sb.Append(("</ul>"));

            if (element is OrderedList)
                sb.Append(("</ol>"));
        }

        public string Execute(Document document)
        {
            var sb = new StringBuilder();

            foreach (var element in document.Elements)
                executeInt(element, sb);

            return sb.ToString();
        }
    }
}
