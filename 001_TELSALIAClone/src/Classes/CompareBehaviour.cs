/*
 * Enum whose only comparison mode is DifferentFrom.
 */
namespace TELSALIA.Clone.Classes
{
    public enum CompareBehaviour
    {
        DifferentFrom,
    }
}
