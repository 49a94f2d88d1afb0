/*
 * Element types for tables: rows can be flagged as headlines, and each cell has an alignment and a
 * column span that defaults to 1.
 */
namespace SELTARIX.Library.Markup
{
	public class TableCol : Element
	{
		public TableCol()
		{
			ColSpan = 1;
		}

		public TableCol(string text, Types.TextAlign textAlign = Types.TextAlign.Left, object htmlAttributes = null, bool bold = false, bool insideSpan = false)
		{
			// Null or empty text leaves the cell with no children.
			if (!string.IsNullOrEmpty(text))
			{
				Elements.AddText(text, bold: bold, insideSpan: insideSpan);
			}
			TextAlign = textAlign;
			HtmlAttributes = htmlAttributes;
			ColSpan = 1;
		}

		public Types.TextAlign TextAlign { get; set; }

		public int ColSpan { get; set; }
	}

	public class TableRow : Element
	{
		public bool Headline { get; set; }
	}

	public class Table : Element
	{
	}
}
