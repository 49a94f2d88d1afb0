using System.Drawing;

namespace SELTARIX.Components.Controls
{
    /// <summary>
    /// Toolbar buttons in the colours of their role: Primary (blue), Danger (red) and Default
    /// (grey), as a CRUDTable row puts them in its toolbar.
    /// </summary>
    public class ToolStripButton : System.Windows.Forms.ToolStripButton
    {
        protected ToolStripButton(Color backColor, Color foreColor)
        {
            BackColor = backColor;
            ForeColor = foreColor;
        }

        public class Primary : ToolStripButton
        {
            public Primary() : base(Color.FromArgb(0, 123, 255), Color.White)
            {
            }
        }

        public class Danger : ToolStripButton
        {
            public Danger() : base(Color.FromArgb(220, 53, 69), Color.White)
            {
            }
        }

        public class Default : ToolStripButton
        {
            public Default() : base(Color.FromArgb(233, 236, 239), Color.FromArgb(33, 37, 41))
            {
            }
        }
    }
}
