using System;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed with PathChangedHandler.
    /// </summary>
    public class ExplorerTreeviewPathEvent : EventArgs
    {
    }
}
