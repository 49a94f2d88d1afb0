using System;
using System.Windows.Forms;

namespace SELTARIX.Components
{
    /// <summary>
    /// A parent window for dialogs, given by its native handle (such as a host application's
    /// window) or by a control.
    /// </summary>
    public class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public Win32Window(Control control)
        {
            Handle = control.Handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
