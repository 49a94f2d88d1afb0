/*
 * Declares SendedHandler, an event callback that takes only the sender.
 */
namespace SELTARIX.Library
{
    public delegate void SendedHandler(object sender);
}
