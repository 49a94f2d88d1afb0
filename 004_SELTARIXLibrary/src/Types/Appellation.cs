/*
 * Short-backed salutation values, each carrying a display text through Texts.Description.
 */
using SELTARIX.Locale;

namespace SELTARIX.Library.Types
{
    public enum Appellation : short
    {
        [Texts.Description("Firma")]
        Company,
        [Texts.Description("Herr")]
        Mr,
        [Texts.Description("Frau")]
        Mrs

    }

}
