/*
 * Marker Label subclass without members of its own, kept out of the designer toolbox.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableFirstTextLabel : Label
	{
	}
}
