/*
 * Supplies a display name for a language ID; IDisplayableToStringConverter calls it.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IDisplayable
    {
        string GetDisplayName(long languageID);
    }
}
