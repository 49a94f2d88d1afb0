/*
 * Declares a disposable logger that logs text, named values and exceptions, and creates child
 * loggers.
 */
using System;
using System.Linq.Expressions;

namespace SELTARIX.Library.Logging
{
    public interface ILogger : IDisposable
    {
        ILogger CreateChildLogger(object context, string s);
        void LogInfo(string s);
        void LogVar(string name, object value);
        void LogException(Exception e);
    }
}
