using System;

namespace SELTARIX.Library.Exceptions
{
    /// <summary>
    /// Thrown by page work while the CPU is overloaded; the worker retries the page.
    /// </summary>
    public class HighCPUException : Exception
    {
    }
}
