/*
 * Defines plain data holders: ItemInfo, an item with ids and display text that sorts by that text,
 * and two id records that print their values joined by slashes.
 */
using System;

namespace SELTARIX.Library
{
    public class ItemInfo : IComparable
    {
        public override string ToString()
        {
            return Text;
        }
        /// <summary>
        /// Orders items by Text using string.Compare, so sorting a collection of ItemInfo values
        /// sorts them by display text.
        /// </summary>
        public int CompareTo(object obj)
        {
            return string.Compare(Text, (obj as ItemInfo).Text);
        }

        /// <summary>
        /// Ids default to -1 rather than 0, and ParentID, although nullable, also starts at -1
        /// rather than null.
        /// </summary>
        public long? ParentID = -1;
        public long ID = -1;
        public long FileID = -1;
        public string Text = "";
    }

    public class ListItemInfo
    {
        public override string ToString()
        {
            return ID1.ToString() + @"/" + ID2.ToString() + @"/" + ID3.ToString();
        }
        public long ID1 { get; set; }
        public long ID2 { get; set; }
        public long ID3 { get; set; }
    }
    public class ListItemInfoType
    {
        public override string ToString()
        {
            return ID.ToString() + @"/" + Type.ToString();
        }
        public long ID { get; set; }
        public short Type { get; set; }
    }
}
