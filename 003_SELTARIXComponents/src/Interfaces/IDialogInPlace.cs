using System.Windows.Forms;
using SELTARIX.Components.Components;

namespace SELTARIX.Components.Interfaces
{
    /// <summary>
    /// A dialog, which is controllable by name (index) of the specified dialog control.
    /// </summary>
    public interface IDialogInPlace : IDialog
    {
        /// <summary>
        /// Gets or sets the <see cref="Control"/> with the specified index (key).
        /// </summary>
        /// <value>The <see cref="Control"/>.</value>
        Control this[string index] { get; set; }

        /// <summary>
        /// Return InputTable to enable editing dialog table during edit.
        /// </summary>
        InputTable InputTable { get; }
    }
}
