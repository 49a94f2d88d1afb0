using System.Windows.Forms;
using SELTARIX.Components.Interfaces;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed to the CreateDialog handler, which sets Dialog.
    /// </summary>
    public class CreateDialogArgs
    {
        public object Path { get; set; }
        public object[] Pathes { get; set; }
        public object Filter { get; set; }
        public object Tag { get; set; }
        public ListViewItem[] Items { get; set; }

        public IDialog Dialog { get; set; }
    }
}
