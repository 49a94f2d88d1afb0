/*
 * Stores extra values on a ListViewItem by padding its SubItems with MyListViewSubItem instances.
 * Text and Data are read and written by subitem index. Recent and Key go to the first
 * MyListViewSubItem found, so they share that object with any Data or text set there.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
    public static class ListViewItemExtensions {
        /// <summary>
        /// Adds an object payload, a recent flag and a string key to a normal subitem.
        /// </summary>
        public class MyListViewSubItem : ListViewItem.ListViewSubItem {
            public object Data { get; set; }

            public bool Recent { get; set; }

            public string Key { get; set; }
        }

        public static MyListViewSubItem SetText(this ListViewItem item, int index, string s) {
            // Pads with custom subitems until index exists: on an item with one subitem, index 3
            // adds subitems 1, 2 and 3. If the subitem already at index is not a
            // MyListViewSubItem, the return value is null.
            while (item.SubItems.Count <= index) {
                item.SubItems.Add(new MyListViewSubItem());
            }

            item.SubItems[index].Text = s;

            return item.SubItems[index] as MyListViewSubItem;
        }

        public static string GetText(this ListViewItem item, int index) {
            // Index 0 is the item's own text; an index past the last subitem yields null instead
            // of throwing.
            if (index == 0) {
                return item.Text;
            }

            if (item.SubItems.Count <= index) {
                return null;
            }

            return item.SubItems[index].Text;
        }

        public static MyListViewSubItem SetData(this ListViewItem item, int index, object data) {
            // Pads like SetText, so writing Data at a new index also creates the subitems before
            // it.
            while (item.SubItems.Count <= index) {
                item.SubItems.Add(new MyListViewSubItem());
            }

            (item.SubItems[index] as MyListViewSubItem).Data = data;

            return item.SubItems[index] as MyListViewSubItem;
        }

        public static T GetData<T>(this ListViewItem item, int index) {
            // An index past the end yields default(T), such as null or 0.
            if (item.SubItems.Count <= index) {
                return default(T);
            }

            return (T)(item.SubItems[index] as MyListViewSubItem).Data;
        }

        public static T GetData<T>(this ListViewItem item) {
            // Returns the Data of the first custom subitem whose Data is a T; a null Data never
            // matches, because is returns false for null.
            foreach (var unknownitem in item.SubItems) {
                if (unknownitem is MyListViewSubItem && (unknownitem as MyListViewSubItem).Data is T) {
                    return (T)(unknownitem as MyListViewSubItem).Data;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Sets the flag on the first custom subitem; only an item without one gets a new subitem
        /// carrying it.
        /// </summary>
        public static MyListViewSubItem SetRecent(this ListViewItem item, bool recent) {
            foreach (var unknownitem in item.SubItems) {
                if (unknownitem is MyListViewSubItem) {
                    (unknownitem as MyListViewSubItem).Recent = recent;
                    return unknownitem as MyListViewSubItem;
                }
            }

            item.SubItems.Add(new MyListViewSubItem());
            (item.SubItems[item.SubItems.Count - 1] as MyListViewSubItem).Recent = recent;

            return item.SubItems[item.SubItems.Count - 1] as MyListViewSubItem;
        }

        public static bool GetRecent(this ListViewItem item) {
            // Returns false when the item has no custom subitem.
            foreach (var unknownitem in item.SubItems) {
                if (unknownitem is MyListViewSubItem) {
                    return (unknownitem as MyListViewSubItem).Recent;
                }
            }

            return false;
        }

        /// <summary>
        /// Like SetRecent, this appends a subitem only when there is no custom one, and GetKey reads
        /// only the first custom one.
        /// </summary>
        public static MyListViewSubItem SetKey(this ListViewItem item, string key) {
            foreach (var unknownitem in item.SubItems) {
                if (unknownitem is MyListViewSubItem) {
                    (unknownitem as MyListViewSubItem).Key = key;
                    return unknownitem as MyListViewSubItem;
                }
            }

            item.SubItems.Add(new MyListViewSubItem());
            (item.SubItems[item.SubItems.Count - 1] as MyListViewSubItem).Key = key;

            return item.SubItems[item.SubItems.Count - 1] as MyListViewSubItem;
        }

        public static string GetKey(this ListViewItem item) {
            // Returns null when the item has no custom subitem.
            foreach (var unknownitem in item.SubItems) {
                if (unknownitem is MyListViewSubItem) {
                    return (unknownitem as MyListViewSubItem).Key;
                }
            }

            return null;
        }
    }
}
