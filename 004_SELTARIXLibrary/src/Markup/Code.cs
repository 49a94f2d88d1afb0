/*
 * Markup element for code content, adding nothing to Element.
 */
namespace SELTARIX.Library.Markup
{
    public class Code : Element{ }
}
