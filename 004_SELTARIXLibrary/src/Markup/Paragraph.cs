/*
 * Adds no members to Element; TextWriter starts each paragraph on a new line.
 */
namespace SELTARIX.Library.Markup
{
	public class Paragraph : Element
	{
	}
}
