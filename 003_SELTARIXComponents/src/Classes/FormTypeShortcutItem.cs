/*
 * Shortcut entry that carries a caller-defined Tag. It is never a favorite but reports that it can
 * become one, and PerformClick raises Click with null event args and does nothing when no handler
 * is attached.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class FormTypeShortcutItem : Interfaces.IShortcutItem
	{
		public event EventHandler Click;
		public string Text { get; set; }
		public object Tag { get; set; }
		public bool Bold { get; set; }
		public bool System { get; set; }
		public bool Favorite { get { return false; } }
		public bool CanFavorite { get { return true; } }
		public System.Drawing.Image Image { get; set; }

		public void PerformClick()
		{
			if (Click != null) Click(this, null);
		}
	}
}
