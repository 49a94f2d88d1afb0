/*
 * Supplies a privacy display name for a given language ID.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IPrivacyDisplayable
    {
        string GetPrivacyDisplayName(long languageID);
    }
}
