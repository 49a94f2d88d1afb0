/*
 * Routes error reports to a replaceable handler, falling back to a message box when none is set.
 */
using System;
using SELTARIX.Library;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
    public static class ExceptionHandler
    {
        public static int FatalErrorCode = 200;

        /// <summary>
        /// The handler gets true as its fatal flag. Whatever it does, if it returns, the process
        /// then exits with FatalErrorCode.
        /// </summary>
        public static void Fatal(string s, Exception e = null)
        {
            
                if (HandleErrorHandler != null)
                    HandleErrorHandler(s, e, true);
                else
                    MessageBox.Show("Fatal: " + (e != null ? e.Message : s));
            Environment.Exit(FatalErrorCode);
        }

        public static void Error(string s, Exception e = null)
        {
            if (HandleErrorHandler != null)
                HandleErrorHandler(s, e, false);
            else
                MessageBox.Show("Error: " + (e != null ? e.Message : s));
        }

        /// <summary>
        /// Receives the message, the optional exception and a fatal flag. When it is null, the box
        /// shows the exception's Message in preference to s.
        /// </summary>
        public static Action<string, Exception, bool> HandleErrorHandler = null;
    }
}
