using System.Collections.Generic;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the ListExport handler: once without data for the extra column captions and
    /// widths, then per row for the extra cell values.
    /// </summary>
    public class ListExportEventArgs
    {
        public List<string> Columns { get; set; }
        public List<int> Widths { get; set; }
        public object Data { get; set; }
        public List<string> Items { get; set; }
        public object Tag { get; set; }
        public object Filter { get; set; }
    }
}
