/*
 * Supplies a full display name for a given language ID.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IFullDisplayable
    {
        string GetFullDisplayName(long languageID);
    }
}
