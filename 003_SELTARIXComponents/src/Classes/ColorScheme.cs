/*
 * Holds the background and foreground colors that GuiProvider paints onto forms, panels, buttons,
 * text boxes, list view headers and other controls. ButtonHover becomes the pressed color of flat
 * buttons. Black() builds a dark palette with one grey (177,177,177) for every foreground, a dark
 * grey (51,51,51) for most backgrounds, and a slightly lighter grey (62,62,62) for buttons and
 * column headers.
 */
namespace SELTARIX.Components.Classes
{
	public class ColorScheme
	{
		public static ColorScheme Black()
		{
			// Every foreground property below takes this one value, so all texts share the same
			// grey.
			System.Drawing.Color ControlFG = System.Drawing.Color.FromArgb(177, 177, 177);
			return new ColorScheme
			{
				ControlBG = System.Drawing.Color.FromArgb(51, 51, 51),
				ControlFG = ControlFG,
				PanelBG = System.Drawing.Color.FromArgb(51, 51, 51),
				PanelFG = ControlFG,
				FormBG = System.Drawing.Color.FromArgb(51, 51, 51),
				FormFG = ControlFG,
				ButtonBG = System.Drawing.Color.FromArgb(62,62,62),
				ButtonHover = System.Drawing.Color.FromArgb(120,120,120),
				ButtonFG = ControlFG,
				TextBoxBG = System.Drawing.Color.FromArgb(51, 51, 51),
				TextBoxFG = ControlFG,
				ColumnBG = System.Drawing.Color.FromArgb(62, 62, 62),
				ColumnFG = ControlFG
			};
		}
		public System.Drawing.Color ControlBG { get; set; }
		public System.Drawing.Color ControlFG { get; set; }
		public System.Drawing.Color PanelBG { get; set; }
		public System.Drawing.Color PanelFG { get; set; }
		public System.Drawing.Color FormBG { get; set; }
		public System.Drawing.Color FormFG { get; set; }
		public System.Drawing.Color ButtonBG { get; set; }
		public System.Drawing.Color ButtonHover { get; set; }
		public System.Drawing.Color ButtonFG { get; set; }
		public System.Drawing.Color TextBoxBG { get; set; }
		public System.Drawing.Color TextBoxFG { get; set; }
		public System.Drawing.Color ColumnBG { get; set; }
		public System.Drawing.Color ColumnFG { get; set; }
	}
}
