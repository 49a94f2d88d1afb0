using System.Windows.Forms;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the UpdateMode handler, which sets whether a mode's button is enabled and visible.
    /// </summary>
    public class ModeEventArgs
    {
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public ToolStrip ToolStrip { get; set; }
        public object[] Pathes { get; set; }
    }
}
