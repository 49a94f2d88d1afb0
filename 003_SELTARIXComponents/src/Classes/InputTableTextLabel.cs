/*
 * Label subclass with no members of its own, hidden from the toolbox.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableTextLabel : Label
	{
	}
}
