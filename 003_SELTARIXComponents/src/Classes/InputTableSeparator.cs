/*
 * Label drawn as a strip two pixels high with a sunken 3D border.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableSeparator : Label
	{
		public InputTableSeparator()
		{
			Height = 2;
			BorderStyle = BorderStyle.Fixed3D;
		}
	}
}
