using System;

namespace SELTARIX.Library.Attributes
{
    /// <summary>
    /// Marks a console command method; Command.Authorize returns these for the caller to check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AuthorizeCommandAttribute : Attribute
    {
    }
}
