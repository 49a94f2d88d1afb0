using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
	public static class MenuStripExtensions {
		public static void RemoveMenuItems(this MenuStrip menu, Func<ToolStripItem, bool> compare) {
			// Collects matches first, because removing items while enumerating menu.Items would
			// invalidate the enumerator.
			List<ToolStripItem> removeItems = new List<ToolStripItem>();
			foreach (var item in menu.Items) {
				if (compare(item as ToolStripItem)) {
					removeItems.Add(item as ToolStripItem);
				}
			}

			removeItems.ForEach(m => {
				menu.Items.Remove(m);
			});
		}

		/// <summary>
		/// Adds an item that calls click; tag, image, tool tip, check mark and a FontAwesome glyph
		/// (which replaces the image) are optional.
		/// </summary>
		public static ToolStripMenuItem AddMenuItem(this ContextMenuStrip menu, string text, EventHandler click, object tag = null, Image image = null, string toolTipText = null, bool isChecked = false, string glyph = null) {
			var item = new ToolStripMenuItem(text, image, click);
			item.Tag = tag;
			item.ToolTipText = toolTipText;
			item.Checked = isChecked;
			if (glyph != null) {
				item.Image = Classes.FontAwesome.fa.GetImage(glyph, 16, Brushes.Black);
			}
			menu.Items.Add(item);
			return item;
		}

		public static void AddSeparator(this ContextMenuStrip menu) {
			menu.Items.Add(new ToolStripSeparator());
		}

		/// <summary>
		/// Adds a separator unless the menu is empty or already ends with one.
		/// </summary>
		public static void AddSeparatorIfNeeded(this ContextMenuStrip menu) {
			if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator)) {
				menu.AddSeparator();
			}
		}
    }
}
