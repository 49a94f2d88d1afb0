/*
 * Short-backed length units, each with a Texts.Description text and a TagAttribute abbreviation.
 */
using SELTARIX.Locale;
using SELTARIX.Library.Attributes;

namespace SELTARIX.Library.Types
{
    public enum Measure : short
    {
        [Texts.Description("Inch")]
        [Tag("In.")]
        Inch,
        [Texts.Description("Fuß")]
        [Tag("Ft.")]
        Feet
    }
}
