/*
 * Markup element for inline content, adding nothing to Element.
 */
namespace SELTARIX.Library.Markup
{
    public class Span : Element{ }
}
