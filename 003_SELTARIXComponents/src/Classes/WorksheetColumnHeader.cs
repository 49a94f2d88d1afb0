/*
 * Describes a worksheet column header with its text, width, alignment, emphasis and tag. It has a
 * copying constructor and builds HTML style attributes for rendering.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class WorksheetColumnHeader
	{
		public WorksheetColumnHeader()
		{ }

		public WorksheetColumnHeader(WorksheetColumnHeader other)
		{
			this.Text = other.Text;
			this.Width = other.Width;
			this.TextAlign = other.TextAlign;
			this.Bold = other.Bold;
			this.Italic = other.Italic;
			this.Highlight = other.Highlight;
			this.Tag = other.Tag;
		}

		public WorksheetColumnHeader(string text, int width, HorizontalAlignment textAlign = HorizontalAlignment.Left, bool bold = false, object tag = null, bool highlight = false)
		{
			this.Text = text;
			this.Width = width;
			this.TextAlign = textAlign;
			this.Bold = bold;
			this.Tag = tag;
			this.Highlight = highlight;
		}
		public string Text { get; set; }
		public int Width { get; set; }
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public bool Highlight { get; set; }
		public object Tag { get; set; }
		public HorizontalAlignment TextAlign { get; set; }

		public object HtmlAttributes(WorksheetColumnHeaders columns)
		{
			// Highlighted headers are bold. Other headers are gray at odd positions in columns
			// (and when absent, at index -1) and silver at even positions, and right alignment
			// appends text-align. Example: index 1, right-aligned and not highlighted gives
			// "color:gray;text-align:right;".
			return new { @style = ((Highlight ? "font-weight:bold;" : (columns.IndexOf(this) % 2 != 0 ? "color:gray;" : "color:silver;")) + (TextAlign == HorizontalAlignment.Right ? "text-align:right;" : "")) };
		}
	}
}
