/*
 * Shortcut entry that holds a Form reference. It is never a favorite and cannot become one, and
 * PerformClick raises Click with null event args.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class MdiChildShortcutItem : Interfaces.IShortcutItem
	{
		public event EventHandler Click;

		public void PerformClick()
		{
			if (Click != null)
				Click(this, null);
		}

		public Form Form { get; set; }
		public System.Drawing.Image Image { get; set; }
		public string Text { get; set; }
		public bool Bold { get; set; }
		public bool Favorite
		{
			get
			{
				return false;
			}
		}
		public bool CanFavorite
		{
			get
			{
				return false;
			}
		}
	}
}
