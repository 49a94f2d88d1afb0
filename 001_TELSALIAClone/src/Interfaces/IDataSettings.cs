/*
 * Settings contract with a read-write LanguageID, which IDisplayableToStringConverter reads.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IDataSettings
    {
        long LanguageID { get; set; }
    }
}
