using System;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed with the Modified event of an input.
    /// </summary>
    public class ModifiedArgs : EventArgs
    {
    }
}
