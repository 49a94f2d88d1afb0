/*
 * Markup element for a block container, adding nothing to Element.
 */
namespace SELTARIX.Library.Markup
{
    public class Div : Element{ }
}
