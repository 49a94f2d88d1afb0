/*
 * Markup element for a horizontal line, adding nothing to Element.
 */
namespace SELTARIX.Library.Markup
{
    public class HorizontalLine : Element{ }
}
