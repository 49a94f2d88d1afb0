/*
 * Log filter that prints each entry's level and message to the console, followed by any
 * exception's message and stack trace, and passes the message on unchanged.
 */
using System;
using log4net.Core;
using SELTARIX.Library.Logging;

namespace TELSALIA.Prideren.Plugin
{
    public class ConsoleFilter : ContextLog.Filter
    {
        public override object Execute(Level level, object message, Exception exception = null)
        {
            Console.WriteLine(level + ": " + message);

            if (exception != null)
            {
                Console.WriteLine("Exception: " + exception.Message +
                    Environment.NewLine + exception.StackTrace);
            }

            return message;
        }
    }
}
