/*
 * Log filter that writes each entry's level and message to the Trace listeners, followed by any
 * exception's message and stack trace, and returns the message unchanged; Program.Main turns on
 * Trace.AutoFlush.
 */
using System;
using System.Diagnostics;
using log4net.Core;
using SELTARIX.Library.Logging;

namespace TELSALIA.Prideren.Plugin
{
    public class TraceFilter : ContextLog.Filter
    {
        public override object Execute(Level level, object message, Exception exception = null)
        {
            Trace.WriteLine(level + ": " + message);

            if (exception != null)
            {
                Trace.WriteLine("Exception: " + exception.Message +
                    Environment.NewLine + exception.StackTrace);
            }

            return message;
        }
    }
}
