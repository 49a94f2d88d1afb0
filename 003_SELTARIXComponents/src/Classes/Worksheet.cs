using System.Collections.Generic;
using System.Drawing;

namespace SELTARIX.Components.Classes
{
    /// <summary>
    /// A table of rows and column headers that a list handler can hand back instead of items
    /// (PopulateListEventArgs.Worksheet); the list then shows it in a grid.
    /// </summary>
    public class Worksheet
    {
        public WorksheetColumnHeaders Columns { get; set; } = new WorksheetColumnHeaders();
        public List<WorksheetRow> Rows { get; set; } = new List<WorksheetRow>();
    }

    /// <summary>
    /// The column headers of a worksheet, in display order.
    /// </summary>
    public class WorksheetColumnHeaders : List<WorksheetColumnHeader>
    {
    }

    /// <summary>
    /// One row of a worksheet: its cells, the cell last double-clicked, and the row's emphasis.
    /// </summary>
    public class WorksheetRow
    {
        public List<WorksheetColumn> Columns { get; set; } = new List<WorksheetColumn>();
        public WorksheetColumn ActiveColumn { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public Color? ForeColor { get; set; }
    }
}
