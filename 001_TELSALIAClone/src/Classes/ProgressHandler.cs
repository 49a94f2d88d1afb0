/*
 * Callback signature reporting a sender's progress as a double percentage.
 */
namespace TELSALIA.Clone.Classes
{
    public delegate void ProgressHandler(object sender, double percent);
}
