/*
 * Color table for a ToolStrip professional renderer. It gives tool strips a blue-violet to
 * cornflower-blue gradient and menu strips a salmon to orange-red gradient, and every other color
 * keeps the base table's value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	class CustomProfessionalColors : ProfessionalColorTable
	{
		public override Color ToolStripGradientBegin
		{
			get
			{
				return Color.BlueViolet;
			}
		}

		public override Color ToolStripGradientMiddle
		{
			get
			{
				return Color.CadetBlue;
			}
		}

		public override Color ToolStripGradientEnd
		{
			get
			{
				return Color.CornflowerBlue;
			}
		}

		public override Color MenuStripGradientBegin
		{
			get
			{
				return Color.Salmon;
			}
		}

		public override Color MenuStripGradientEnd
		{
			get
			{
				return Color.OrangeRed;
			}
		}

	}
}
