/*
 * Shortcut entry that points at an input field and its table. It is never a favorite and cannot
 * become one, and PerformClick does nothing when Click has no handlers.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class InputFieldShortcutItem : Interfaces.IShortcutItem
	{
		public event EventHandler Click;
		public string Text { get; set; }
		public InputField Field { get; set; }
		public SELTARIX.Components.Components.InputTable Table { get; set; }
		public bool Bold { get; set; }
		public System.Drawing.Image Image { get; set; }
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

		public void PerformClick()
		{
			if (Click != null)
				Click(this, null);
		}
	}
}
