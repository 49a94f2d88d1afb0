using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the CRUD handlers: where the list stands (path, search) and what the handler
    /// reports back (success, error, cancel).
    /// </summary>
    public class CRUDEventArgs
    {
        public object Path { get; set; }
        public object[] Pathes { get; set; }
        public string Search { get; set; }
        public object AdvancedSearch { get; set; }
        public ListViewItem Item { get; set; }

        public bool Success { get; set; }
        public Exception Exception { get; set; }
        public string Error { get; set; }
        public bool Cancel { get; set; }

        public int? Height { get; set; }
    }
}
