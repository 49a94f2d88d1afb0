/*
 * Renders a markup Document tree as HTML: as a complete page, as a fragment, or as a fragment
 * preceded by the document's styles. executeInt walks the tree depth-first. For each element it
 * writes the opening markup for every type the element matches, recurses into the children, then
 * writes the closing markup and self-closing tags such as img and embed. Attributes come from
 * anonymous objects read by reflection into name-value pairs and written as key="value". The
 * string overload of Execute runs MarkupParser first, and the file also defines Text, the
 * formatted run that carries most content, with its Headline subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Web;

namespace SELTARIX.Library.Markup
{
    /// <summary>
    /// The HTML writer
    /// </summary>
    public class HtmlWriter
    {
        /// <summary>
        /// Fallback attributes for Href elements whose own HtmlAttributes is null; no other element
        /// type uses it.
        /// </summary>
        public object HtmlAttributesA;

        /// <summary>
        /// A lot of attributes for the body
        /// </summary>
        public object BodyProperties = new { style = "font-family:Arial;"};

        /// <summary>
        /// HTML Encodes the content
        /// </summary>
        public bool HtmlEncode = true;
        
        /// <summary>
        /// A function to return the meta data information of a picture
        /// </summary>
        public Func<Picture, string> GetPictureSource { get; set; }
        
        /// <summary>
        /// Reads every public property of an object, typically an anonymous one, into name-value
        /// pairs via Convert.ToString. So new { style = "x", width = 5 } gives style=x and width=5,
        /// and a null property value becomes an empty string. A null object gives null.
        /// </summary>
        protected System.Collections.Specialized.NameValueCollection getProperties(object htmlAttributes)
        {
            if (htmlAttributes == null)
            {
                return null;
            }

            var properties = new System.Collections.Specialized.NameValueCollection();

            var props = htmlAttributes.GetType().GetProperties();

            foreach (var item in props.ToArray())
            {
                var value = item.GetValue(htmlAttributes, null);

                properties[item.Name] = Convert.ToString(value);
            }

            return properties;
        }

        /// <summary>
        /// Joins pairs as key="value" separated by spaces, with the leading space trimmed. Null or
        /// empty input yields "", which turns templates such as "&lt;table {0}&gt;" into "&lt;table
        /// &gt;".
        /// </summary>
        protected string getHtmlAttributes(System.Collections.Specialized.NameValueCollection htmlAttributes)
        {
            if (htmlAttributes == null || htmlAttributes.Count == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            foreach (var key in htmlAttributes.AllKeys)
            {
                sb.Append(" " + key + "=" + "\"" + htmlAttributes[key] + "\"");
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Executes an element tree and transforms it to its HTML representation
        /// </summary>
        /// <param name="element"></param>
        /// <param name="sb"></param>
        protected virtual void executeInt(Element element, StringBuilder sb)
        {
            // An element's own attributes win; only links fall back to HtmlAttributesA.
            var htmlAttributes = getProperties(element.HtmlAttributes != null ? element.HtmlAttributes : element is Markup.Href ? HtmlAttributesA : null);

            // Each type check is a separate if, so an element matching several types gets each
            // one's output. A Headline is also a Text, so it writes <hN> and then the Text branch
            // for its own Value, which the parser leaves unset because the headline's content is
            // in its children.
            if (element is UnorderedList)
            {
                sb.Append("<ul>");
            }

            if (element is Code)
            {
                sb.Append("<code>");
            }

            if (element is Table)
            {
                sb.Append(string.Format("<table {0}>", getHtmlAttributes(htmlAttributes)));
            }

            if (element is TableRow)
            {
                sb.Append(htmlAttributes == null || htmlAttributes.Count == 0 ? "<tr>" : string.Format("<tr {0}>", getHtmlAttributes(htmlAttributes)));
            }

            // Cells rely on Parent being a TableRow, as set by MarkupParser.setParents. Without
            // attributes the cell gets an inline text-align from TextAlign's lowercased name plus
            // a colspan, e.g. <td style="text-align:center" colspan="2">; with attributes, those
            // take the place of the style.
            if (element is TableCol)
            {
                if (htmlAttributes == null || htmlAttributes.Count == 0)
                {
                    if ((element.Parent as TableRow).Headline)
                    {
                        sb.Append(string.Format("<th style=\"text-align:{0}\" colspan=\"{1}\">", (element as Markup.TableCol).TextAlign.ToString().ToLower(), (element as Markup.TableCol).ColSpan));
                    }
                    else
                    {
                        sb.Append(string.Format("<td style=\"text-align:{0}\" colspan=\"{1}\">", (element as Markup.TableCol).TextAlign.ToString().ToLower(), (element as Markup.TableCol).ColSpan));
                    }
                }
                else
                {
                    if ((element.Parent as TableRow).Headline)
                    {
                        sb.Append(string.Format("<th colspan=\"{1}\" {0}>", getHtmlAttributes(htmlAttributes), (element as Markup.TableCol).ColSpan));
                    }
                    else
                    {
                        sb.Append(string.Format("<td colspan=\"{1}\" {0}>", getHtmlAttributes(htmlAttributes), (element as Markup.TableCol).ColSpan));
                    }
                }
            }

            if (element is OrderedList)
            {
                sb.Append("<ol>");
            }

            if (element is ListItem)
            {
                sb.Append("<li>");
            }

            if (element is SpecialBlock)
            {
                sb.Append("<div style=\"border:1px solid black;background-color:#CCCCCC;padding:4px;\">");
            }

            if (element is HorizontalLine)
            {
                sb.Append("<hr/>");
            }

            if (element is Span)
            {
                sb.Append("<span>");
            }

            if (element is Headline)
            {
                if (htmlAttributes == null || htmlAttributes.Count == 0)
                {
                    sb.Append(string.Format("<h{0}>", (element as Headline).Index));
                }
                else
                {
                    sb.Append(string.Format("<h{0} {1}>", (element as Headline).Index, getHtmlAttributes(htmlAttributes)));
                }
            }

            // The raw HTML source is written exactly as stored, without encoding.
            if (element is HtmlContainer)
            {
                sb.Append((element as HtmlContainer).Source);
            }

            // Each formatting flag adds its own opening tag before the value and a closing tag
            // after it; LineThrough uses a styled span, since there is no dedicated tag.
            if (element is Text)
            {
                var txt = element as Text;

                if(txt.Bold)
                {
                    sb.Append("<b>");
                }

                if(txt.Italic)
                {
                    sb.Append("<i>");
                }

                if(txt.Underlined)
                {
                    sb.Append("<u>");
                }

                if(txt.Small)
                {
                    sb.Append("<small>");
                }

                if(txt.Superscript)
                {
                    sb.Append("<sup>");
                }

                if (txt.LineThrough)
                {
                    sb.Append("<span style=\"text-decoration: line-through\">");
                }

                // With HtmlEncode switched off, Value is written raw, so it can carry HTML.
                if (HtmlEncode)
                {
                    sb.Append(HttpUtility.HtmlEncode(txt.Value));
                }
                else
                {
                    sb.Append(txt.Value);
                }

                if (txt.Bold)
                {
                    sb.Append("</b>");
                }

                if (txt.Italic)
                {
                    sb.Append("</i>");
                }

                if (txt.Small)
                {
                    sb.Append("</small>");
                }

                if (txt.Superscript)
                {
                    sb.Append("</sup>");
                }

                if (txt.Underlined)
                {
                    sb.Append("</u>");
                }

                if (txt.LineThrough)
                {
                    sb.Append("</span>");
                }
            }

            if (element is LineBreak)
            {
                sb.Append(string.Format("<br {0}/>", getHtmlAttributes(htmlAttributes)));
            }

            if (element is Paragraph)
            {
                sb.Append(string.Format("<p {0}>", getHtmlAttributes(htmlAttributes)));
            }

            if (element is Div)
            {
                sb.Append(string.Format("<div {0}>", getHtmlAttributes(htmlAttributes)));
            }

            // The outer div takes the element's attributes and the iframe its own
            // HtmlAttributesIFrame. Title and URL are attribute-encoded, and the div is closed
            // after the children.
            if (element is YoutubeVideo)
            {
                var v = (element as YoutubeVideo);

                var htmlAttributesIFrame = getProperties(v.HtmlAttributesIFrame);
                
                var source =
                    "<div {0}><iframe width=\"{1}\" height=\"{2}\" title=\"{3}\" allowfullscreen src=\"{4}\" {5}></iframe>";
                
                sb.Append(string.Format(source,
                    getHtmlAttributes(htmlAttributes),
                    v.Width, v.Height, HttpUtility.HtmlAttributeEncode(Convert.ToString(v.Title)), HttpUtility.HtmlAttributeEncode(Convert.ToString(v.YoutubeUrl)), getHtmlAttributes(htmlAttributesIFrame)));
            }

            if (element is Video)
            {
                var v = (element as Video);

                // The poster attribute is written only when PosterUrl is set; the video tag is
                // closed after the children, which normally hold its Source elements.
                sb.Append(string.Format("<video width=\"{0}\" height=\"{1}\" preload=\"metadata\"{2} controls {3}>",
                v.Width, v.Height, v.PosterUrl != null ? "poster=\"" + v.PosterUrl + "\"" : "", getHtmlAttributes(htmlAttributes)));
            }

            if (element is Source)
            {
                sb.Append(string.Format("<source src=\"{0}\" type=\"{1}\">",
                (element as Source).Src.ToString(), (element as Source).Type));
            }

            if (element is Href)
            {
                if (!string.IsNullOrEmpty(((element as Href).Target)))
                {
                    sb.Append(string.Format("<a href=\"{0}\" target=\"{1}\" {2}>",
                        HttpUtility.HtmlAttributeEncode((element as Href).Source), HttpUtility.HtmlAttributeEncode((element as Href).Target), getHtmlAttributes(htmlAttributes)));
                }
                else
                {
                    sb.Append(string.Format("<a href=\"{0}\" {1}>",
                        HttpUtility.HtmlAttributeEncode((element as Href).Source), getHtmlAttributes(htmlAttributes)));
                }
            }

            if (element is ProgressBar)
            {
                // Fills the {title}, {totalPercent} and {state} placeholders by plain string
                // replacement, with state lowercased. The two divs opened here are closed after
                // the children are rendered.
                sb.Append(@"
                    <div class=""progress"" style=""margin-bottom:0px;overflow:hidden;width:150px;"">
                        <div class=""progress-bar progress-bar-{state}"" role=""progressbar"" style=""width:{totalPercent}%;min-width:40px;"" title=""{title}"">
                            {totalPercent} %
                    ".Replace("{title}", (element as ProgressBar).Title)
                    .Replace("{totalPercent}", (element as ProgressBar).Percent.ToString())
                    .Replace("{state}", (element as ProgressBar).State.ToLower()));
            }

            // Children render between the opening and closing markup, so nesting in the tree
            // becomes nesting in the HTML.
            foreach (var i in element.Elements)
            {
                executeInt(i, sb);
            }

            if (element is ProgressBar)
            {
                sb.Append(@"
                        </div>
                    </div>    
                ");
            }

            if (element is Href)
            {
                sb.Append("</a>");
            }

            if (element is Source)
            {
                sb.Append("</source>");
            }

            if (element is Video)
            {
                sb.Append("</video>");
            }

            if (element is YoutubeVideo)
            {
                sb.Append("</div>");
            }

            if (element is Paragraph)
            {
                sb.Append("</p>");
            }

            if (element is Div)
            {
                sb.Append("</div>");
            }

            if (element is Span)
            {
                sb.Append("</span>");
            }

            if (element is Headline)
            {
                // The closing tag uses the same Index as the opening one, so <h2> is matched by
                // </h2>.
                sb.Append(string.Format("</h{0}>", (element as Headline).Index));
            }

            if (element is SpecialBlock)
            {
                sb.Append("</div>");
            }

            if (element is ListItem)
            {
                sb.Append("</li>");
            }

            if (element is TableCol)
            {
                // The closing tag is chosen from the same parent row flag as the opening tag, so
                // th and td always pair up.
                if ((element.Parent as TableRow).Headline)
                {
                    sb.Append("</th>");
                }
                else
                {
                    sb.Append("</td>");
                }
            }

            if (element is TableRow)
            {
                sb.Append("</tr>");
            }

            if (element is Table)
            {
                sb.Append("</table>");
            }

            if (element is Code)
            {
                sb.Append("</code>");
            }

            if (element is UnorderedList)
            {
                sb.Append("</ul>");
            }

            if (element is OrderedList)
            {
                sb.Append("</ol>");
            }

            // Pictures render after the children as a self-closing img. When GetPictureSource is
            // set, its result replaces the element's Source as src.
            if (element is Picture)
            {
                if (GetPictureSource != null)
                {
                    sb.Append(string.Format("<img src=\"{0}\" alt=\"{1}\" {2}/>", HttpUtility.HtmlAttributeEncode(GetPictureSource(element as Picture)), HttpUtility.HtmlAttributeEncode((element as Picture).Alt), getHtmlAttributes(htmlAttributes)));
                }
                else
                {
                    sb.Append(string.Format("<img src=\"{0}\" alt=\"{1}\" {2}/>", HttpUtility.HtmlAttributeEncode((element as Picture).Source), HttpUtility.HtmlAttributeEncode((element as Picture).Alt), getHtmlAttributes(htmlAttributes)));
                }
            }

            if (element is Embed)
            {
                // A zero Width means no size was given, so the embed fills its container at 100%
                // width and height.
                if ((element as Embed).Width == 0)
                {
                    sb.Append(string.Format("<embed src=\"{0}\" type=\"{1}\" width=\"100%\" height=\"100%\" {2}/>", (element as Embed).Source, (element as Embed).Type, getHtmlAttributes(htmlAttributes)));
                }
                else
                {
                    sb.Append(string.Format("<embed src=\"{0}\" type=\"{1}\" width=\"{2}\" height=\"{3}\" {4}/>", (element as Embed).Source, (element as Embed).Type, (element as Embed).Width, (element as Embed).Height, getHtmlAttributes(htmlAttributes)));                    
                }
            }
        }
        
        /// <summary>
        /// Executes the body 
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public virtual string ExecuteBody(Document document)
        {
            StringBuilder sb = new StringBuilder();

            // Writes a complete page: a head with the optional title, charset and compatibility
            // meta tags, inline styles and one stylesheet link per Css entry, then the body with
            // BodyProperties as its attributes.
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");

            if (!string.IsNullOrEmpty(document.Title))
            {
                sb.AppendLine(string.Format("<title>{0}</title>", document.Title));
            }

            sb.AppendLine("<META HTTP-EQUIV=\"content-type\" CONTENT=\"text/html; charset=utf-8\">");
            sb.AppendLine("<META HTTP-EQUIV=\"X-UA-Compatible\" content=\"IE=9\" /> ");

            if (document.Styles != null)
            {
                sb.AppendLine("<style type=\"text/css\">" + document.Styles.ToString() + "</style>");
            }

            if (document.Css != null)
            {
                foreach (var j in document.Css)
                {
                    sb.AppendLine("<link rel=\"stylesheet\" href=\"" + j.Url.ToString() + "\"></style>");
                }
            }

            sb.AppendLine("</head>");

            // BodyProperties defaults to an Arial font-family style; setting it to null leaves the
            // body tag without attributes.
            sb.AppendLine(string.Format("<body {0}>", getHtmlAttributes(getProperties(BodyProperties))));

            foreach (var i in document.Elements)
            {
                executeInt(i, sb);
            }

            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Executes the body 
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public virtual string Execute(Markup.Document document)
        {
            // Renders only the element markup, with no page wrapper; a null document yields null.
            if (document == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            foreach (var i in document.Elements)
            {
                executeInt(i, sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Executes the body 
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public virtual string ExecuteWithStyles(Document document)
        {
            StringBuilder sb = new StringBuilder();

            // Document styles come first as an inline style block, followed by the element markup
            // with no page wrapper.
            if (document.Styles != null)
            {
                sb.AppendLine("<style type=\"text/css\">" + document.Styles.ToString() + "</style>");
            }

            foreach (var i in document.Elements)
            {
                executeInt(i, sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Executes the body 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public virtual string Execute(string text)
        {
            // Text that is empty or already starts with "<" is treated as HTML and returned
            // unchanged. Anything else is parsed with a new MarkupParser and rendered as a
            // fragment.
            if (string.IsNullOrEmpty(text) || text.StartsWith("<"))
            {
                return text;
            }

            var parser = new MarkupParser();

            var document = parser.Parse(text);

            return this.Execute(document);
        }
    }

    /// <summary>
    /// A text line
    /// </summary>
    public class Line : Element
    {
    }

    /// <summary>
    /// A text that can be bold or italic
    /// </summary>
    public class Text : Element
    {
        /// <summary>
        /// The actual value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Is the text bold?
        /// </summary>
        public bool Bold { get; set; }

        /// <summary>
        /// Is the text superscript?
        /// </summary>
        public bool Superscript { get; set; }

        /// <summary>
        /// Is the text small formatted?
        /// </summary>
        public bool Small { get; set; }

        /// <summary>
        /// Is the text italic formatted?
        /// </summary>
        public bool Italic { get; set; }

        /// <summary>
        /// IS the text underlined?
        /// </summary>
        public bool Underlined { get; set; }

        /// <summary>
        /// Is the text with a line at the center?
        /// </summary>
        public bool LineThrough { get; set; }

        /// <summary>
        /// Parameterless constructor for object initializers, as the parser uses when it flushes
        /// buffered text.
        /// </summary>
        public Text()
        {
        }

        /// <summary>
        /// Builds a plain or bold run in one call; all other formatting flags stay false.
        /// </summary>
        public Text(string value, bool bold = false)
        {
            Value = value;
            Bold = bold;
        }

        /// <summary>
        /// Returns the text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Falls back to the type's default string form when there is no value, so an empty run
            // never prints as an empty string.
            if (string.IsNullOrEmpty(Value))
            {
                return base.ToString();
            }

            return Value;
        }
    }

    /// <summary>
    /// A new line
    /// </summary>
    public class LineBreak : Element
    {
    }

    /// <summary>
    /// A list item
    /// </summary>
    public class ListItem : Element
    {
    }

    /// <summary>
    /// An unordered list
    /// </summary>
    public class UnorderedList : List
    {
    }

    /// <summary>
    /// An ordered list
    /// </summary>
    public class OrderedList : List
    {
    }
    
    /// <summary>
    /// A headline
    /// </summary>
    public class Headline : Text
    {
        /// <summary>
        /// Headline level: the parser sets it to 1 through 6 from the h1 to h6 prefix, and the
        /// writer puts it in the tag name, so 2 gives &lt;h2&gt;...&lt;/h2&gt;.
        /// </summary>
        public int Index { get; set; }
    }
}
