/*
 * Exposes whether a network connection exists and whether it runs over Wi-Fi.
 */
namespace SELTARIX.Library.Services
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }

        bool Wifi { get; }
    }
}
