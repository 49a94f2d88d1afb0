using System;
using System.Collections.Generic;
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
    }
}
