/*
 * Exposes the implementer's LocalizedText entries as a read-only array.
 */
using TELSALIA.Clone.Classes;

namespace TELSALIA.Clone.Interfaces
{
    public interface ILocalizable
    {
        LocalizedText[] LocalizedTexts { get; }
    }

}
