using System.Windows.Forms;
using SELTARIX.Components.Classes;

namespace SELTARIX.Components.Interfaces
{
    /// <summary>
    /// A dialog that edits an array of data objects for a given CRUD mode.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="IDialog"/> is modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool Modified { get; }

        /// <summary>
        /// Gets or sets the dialog which must derived from control when responding ot <see cref="IDialogForm.DialogControl"/>.
        /// </summary>
        /// <value>The dialog control.</value>
        Control DialogControl
        {
            get;
            set;
        }

        /// <summary>
        /// Executes the dialog by showing it to the user and letting him change data.
        /// </summary>
        /// <param name="mode">The CRUD mode within which the dialog is shown.</param>
        /// <param name="data">The data relevant to the dialog.</param>
        /// <param name="parentWindow">A Win32Window for parenting purposes.</param>
        /// <returns>Updated data or null if there were no updates.</returns>
        object[] Execute(Types.CRUDMode mode, object[] data, Win32Window parentWindow = null);

        /// <summary>
        /// Determines whether the <see cref="IDialog"/> can handle the data described by the provided mode and data.
        /// This method determines if an existing dialog may be reused for the given set of data.
        /// </summary>
        /// <param name="mode">The CRUD mode in which to operate during after dialog would be executed.</param>
        /// <param name="data">The data which will be edited by this dialog (or view).</param>
        /// <returns>True if possible, false if an existing dialog cannot be used.</returns>
        bool? CanHandle(Types.CRUDMode mode, object[] data);

        /// <summary>
        /// Determines whether this instance can recycle existing dialog controls. This may not
        /// be true for wizard style dialogs, where data may arrive in bulk. Other kinds may, where next and previous
        /// commands let user navigate through data. Those may be recycled.
        /// </summary>
        /// <returns><c>true</c> if this dialog supports recycling, otherwise <c>false</c>.</returns>
        bool CanRecycle();
    }
}
