using System.Drawing;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the ListItem handler that turns a data object into a list item; the handler sets
    /// Key for the check boxes.
    /// </summary>
    public class ListItemArgs
    {
        public enum ListItemContext
        {
            List,
            Breadcrumb
        }

        public Color ForeColor { get; set; }
        public object Filter { get; set; }
        public ListItemContext Context { get; set; }
        public object Path { get; set; }
        public string Key { get; set; }
        public bool Recent { get; set; }
    }
}
