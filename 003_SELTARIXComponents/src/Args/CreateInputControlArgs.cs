using System;

namespace SELTARIX.Components.Args
{
    /// <summary>
    /// Passed with CreateInputControlHandler.
    /// </summary>
    public class CreateInputControlArgs : EventArgs
    {
    }
}
