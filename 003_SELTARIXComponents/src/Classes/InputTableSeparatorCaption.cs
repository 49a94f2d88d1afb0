/*
 * Gray, auto-sized caption label whose font is the inherited font made bold.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace SELTARIX.Components.Classes
{
	[ToolboxItem(false)]
	public class InputTableSeparatorCaption : Label
	{
		public InputTableSeparatorCaption()
		{
			ForeColor = Color.Gray;
			AutoSize = true;
			Font = new Font(Font, FontStyle.Bold);
		}
	}
}
