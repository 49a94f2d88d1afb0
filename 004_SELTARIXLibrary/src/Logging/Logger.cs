using System.IO;

namespace SELTARIX.Library.Logging
{
    /// <summary>
    /// Null-safe front for ILogger (a null logger logs nothing), and plain text appended to a file.
    /// </summary>
    public static class Logger
    {
        public static ILogger CreateChildLogger(ILogger logger, object context = null, string name = null)
        {
            return logger?.CreateChildLogger(context, name);
        }

        public static void LogVar(ILogger logger, string name, object value)
        {
            logger?.LogVar(name, value);
        }

        public static void LogVarIfNotNull(ILogger logger, string name, object value)
        {
            if (value != null)
                logger?.LogVar(name, value);
        }

        public static void Add(string filename, string text)
        {
            File.AppendAllText(filename, text);
        }
    }
}
