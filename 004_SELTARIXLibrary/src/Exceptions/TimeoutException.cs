/*
 * Exception with a message and inner cause; inside this namespace, it hides
 * System.TimeoutException.
 */
using System;

namespace SELTARIX.Library.Exceptions
{
    public class TimeoutException : Exception
    {
        public TimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
