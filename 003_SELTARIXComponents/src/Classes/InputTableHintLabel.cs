/*
 * Plain Label subclass, adding no members, that the designer toolbox does not list.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableHintLabel : Label
	{
	}
}
