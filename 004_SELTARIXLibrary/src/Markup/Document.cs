/*
 * Represents a markup document that carries stylesheets, styles, a title and a URL alongside the
 * element tree it inherits from Element. Static factories build small documents for a message, an
 * error with optional detail, a link, or a raw HTML body. CssInclude stores a stylesheet location
 * as a Uri, given directly or built from a folder path and a file name.
 */
using System;

namespace SELTARIX.Library.Markup
{
	public class CssInclude
	{
		public CssInclude(Uri url)
		{
			this.Url = url;
		}

		public CssInclude(string path, string file)
		{
			Url = new Uri("file://" + path.Replace("\\", "/") + file);
		}

		public Uri Url { get; set; }
	}

	public class Document : Element
	{
		public CssInclude[] Css { get; set; }

		public object Styles { get; set; }

		public string Title { get; set; }

		public Uri Url { get; set; }

		public static Document CreateErrorMessage(string s, string info = null)
		{
			var doc = new Document();
			doc.Elements.AddHeadline(3, s);
			// The detail paragraph is added only when info is non-empty, so null or "" gives a
			// document with just the headline.
			if (!string.IsNullOrEmpty(info))
			{
				doc.Elements.AddParagraph(info);
			}
			return doc;
		}

		public static Document CreateMessage(string s)
		{
			// uses headline
			var doc = new Document();
			doc.Elements.AddHeadline(3, s);
			return doc;
		}

		public static Document CreateHRef(Uri source)
		{
			var doc = new Document();
			doc.Elements.AddHref(source.ToString(), null);
			return doc;
		}

		public static Document CreateHRef(string source)
		{
			var doc = new Document();
			doc.Elements.AddHref(source, null);
			return doc;
		}

		public static Document CreateHtml(string body)
		{
			var doc = new Document();
			doc.Elements.AddHtmlContainer(body);
			return doc;
		}
	}
}
