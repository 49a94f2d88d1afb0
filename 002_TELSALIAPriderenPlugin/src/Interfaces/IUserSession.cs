namespace TELSALIA.Prideren.Plugin.Interfaces
{
    /// <summary>
    /// The session a CORContext talks to the service with: the service's address and the vendor logged in.
    /// </summary>
    public interface IUserSession
    {
        string Host { get; set; }
        string Vendor { get; }
    }
}
