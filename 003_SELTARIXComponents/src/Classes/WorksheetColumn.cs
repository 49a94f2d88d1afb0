/*
 * Models one cell of a worksheet row, with its value, header and optional drill-down target. The
 * cell shows as empty text when its value is null.
 */
using System.Linq;

namespace SELTARIX.Components.Classes
{
	public class DrillDown
	{
		public DrillDown()
		{}
		public DrillDown(string text, object data)
		{
			Text = text;
			Data = data;
		}
		public DrillDown(WorksheetColumn column, object data)
		{
			// Example: a row whose first cell is "Widgets" under a header "Q1" gives the text
			// "Widgets, Q1". The row needs at least one cell with a non-null value.
			Text = column.Row.Columns.First().Value.ToString() + ", " + column.Header.Text;
			Data = data;
		}
		public string Text { get; set; }
		public object Data { get; set; }
	}
	public class WorksheetColumn
	{
		public object Value { get; set; }
		public WorksheetColumnHeader Header { get; internal set; }
		public WorksheetRow Row { get; internal set; }
		public DrillDown DrillDown { get; set; }

		public WorksheetColumn(WorksheetRow row, WorksheetColumnHeader header, object value, DrillDown drillDown = null)
		{
			this.Value = value;
			this.Header = header;
			this.Row = row;
			// Only the given drill-down's Data is kept; its text is rebuilt from the row's first
			// cell and this header.
			if (drillDown != null)
				this.DrillDown = new DrillDown(row.Columns.First().Value.ToString() + ", " + header.Text, drillDown.Data);
		}

		public object HtmlAttributes(WorksheetColumnHeaders columns)
		{
			return Header.HtmlAttributes(columns);
		}

		// The list and its grid show a cell by its text.
		public override string ToString()
		{
			return Value == null ? string.Empty : Value.ToString();
		}
	}
}
