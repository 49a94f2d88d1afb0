/*
 * Server error body with message, type and stack trace, parsed in Program.Main from an inner
 * exception's JSON message.
 */
namespace TELSALIA.Prideren.Plugin
{
    public class RemoteException
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
        public string StackTrace { get; set; }
    }
}
