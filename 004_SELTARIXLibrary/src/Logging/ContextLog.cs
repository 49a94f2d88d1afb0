using System;
using System.Collections.Generic;
using log4net;
using log4net.Core;

namespace SELTARIX.Library.Logging
{
    /// <summary>
    /// log4net logger of one type. Every message passes through each of the static Filters in
    /// order; a filter may write it elsewhere and returns the message, possibly rewritten, to log.
    /// </summary>
    public class ContextLog
    {
        public abstract class Filter
        {
            public abstract object Execute(Level level, object message, Exception exception = null);
        }

        public static List<Filter> Filters { get; } = new List<Filter>();

        protected ILog log;

        public ContextLog(Type type)
        {
            log = LogManager.GetLogger(type);
        }

        protected object filter(Level level, object message, Exception exception, bool notify = true)
        {
            if (notify)
                foreach (Filter f in Filters.ToArray())
                    message = f.Execute(level, message, exception);
            return message;
        }

        public void Debug(string message)
        {
            log.Debug(filter(Level.Debug, message, null));
        }

        public void Error(string message)
        {
            log.Error(filter(Level.Error, message, null));
        }

        public void Error(string message, Exception exception)
        {
            log.Error(filter(Level.Error, message, exception), exception);
        }

        public void Fatal(string message, Exception exception)
        {
            Fatal(message, exception, true);
        }

        /// <summary>
        /// notify false logs without passing the filters, for callers that report the error themselves.
        /// </summary>
        public void Fatal(string message, Exception exception, bool notify)
        {
            log.Fatal(filter(Level.Fatal, message, exception, notify), exception);
        }
    }
}
