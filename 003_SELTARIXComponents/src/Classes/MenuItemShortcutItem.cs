/*
 * Shortcut entry tied to a ToolStripMenuItem and a Type. Its Favorite flag can be set, and the
 * constructor makes it allowed to become a favorite by default.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class MenuItemShortcutItem : SELTARIX.Components.Interfaces.IShortcutItem
	{
		public MenuItemShortcutItem()
		{
			CanFavorite = true;
		}
		public event EventHandler Click;

		public void PerformClick()
		{
			if (Click != null)
				Click(this, null);
		}

		public ToolStripMenuItem ToolStripMenuItem { get; set; }
		public System.Drawing.Image Image { get; set; }
		public string Text { get; set; }
		public bool Bold { get; set; }

		public Type Type { get; set; }
		public bool Favorite { get; set; }
		public bool CanFavorite { get; set; }
	}
}
