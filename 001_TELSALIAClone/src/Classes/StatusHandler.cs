/*
 * Callback signature passing a sender and a status text.
 */
namespace TELSALIA.Clone.Classes
{
    public delegate void StatusHandler(object sender, string text);
}
