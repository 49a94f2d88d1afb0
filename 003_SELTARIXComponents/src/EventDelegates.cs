/*
 * Declares the path-change callback and StampActions. The StampActions values 1, 2 and 4 are
 * distinct bits, so 3 means EditedBy together with DateTime.
 */
using System;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Locale;

namespace SELTARIX.Components
{
    public delegate void PathChangedHandler(object sender, ExplorerTreeviewPathEvent e);

    public enum StampActions
    {
        EditedBy = 1,
        DateTime = 2,
        Custom = 4
    }
}
