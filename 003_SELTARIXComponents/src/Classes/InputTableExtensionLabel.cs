/*
 * Label subtype with no added behavior, hidden from the designer toolbox.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableExtensionLabel : Label
	{
	}
}
