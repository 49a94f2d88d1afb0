/*
 * Provides list types with linear lookups over the id and text records. Each finder scans from the
 * start and returns the first match or null, and each Exist method is that finder compared with
 * null. KeyItemInfoList can also re-sort itself in place by text. The two small records use -1 ids
 * and empty texts as unset defaults.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library
{
    public class KeyItemInfoList : List<ItemInfo>
    {
        public KeyItemInfoList()
        { }
        public bool ExistByText(string text)
        {
            return FindByText(text) != null;
        }
        /// <summary>
        /// Matches with string ==, an exact case-sensitive comparison; when texts repeat, the
        /// earliest item wins.
        /// </summary>
        public ItemInfo FindByText(string text)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).Text == text)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
        /// <summary>
        /// Copies references, not items, so a later change to an ItemInfo is seen through both
        /// lists.
        /// </summary>
        public KeyItemInfoList(List<ItemInfo> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                Add(ids[i]);
            }
        }
        /// <summary>
        /// Copies the items out first because OrderBy is lazy: enumerating this after Clear would
        /// yield nothing. OrderBy is stable, so two items that both have Text "x" keep their
        /// earlier relative order.
        /// </summary>
        public void Sort()
        {
            var sorted = new List<ItemInfo>();
            sorted.AddRange(this);
            Clear();
            AddRange(sorted.OrderBy(x => x.Text));
        }
    }

    public class ItemInfoID
    {
        /// <summary>
        /// Both ids start at -1 to mark them as unset.
        /// </summary>
        public ItemInfoID()
        {
            ID1 = -1;
            ID2 = -1;
        }

        public long ID1 { get; set; }
        public long ID2 { get; set; }
        public override string ToString()
        {
            return ID1.ToString() + @"/" + ID2.ToString();
        }
    }
    public class ItemInfoText
    {
        public ItemInfoText()
        {
            ID = -1;
            Text1 = "";
            Text2 = "";
            // Value starts as null, while ID uses -1 to mean unset.
            Value = null;
        }
        public long ID { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public long? Value { get; set; }

        public override string ToString()
        {
            return ID.ToString() + @"/" + Text1 + @"/" + Text2;
        }
    }
    public class KeyItemInfoIDList : List<ItemInfoID>
    {
        public KeyItemInfoIDList() { }
        public KeyItemInfoIDList(List<ItemInfoID> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                Add(ids[i]);
            }
        }
        public bool Exist(long id1, long id2)
        {
            return Find(id1, id2) != null;
        }
        /// <summary>
        /// Both ids must match. FindByID2 below ignores ID1 and returns the first item with that
        /// ID2, so with items 1/5 and 2/5, FindByID2(5) gives 1/5.
        /// </summary>
        public ItemInfoID Find(long id1, long id2)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).ID1 == id1 && this.ElementAt(i).ID2 == id2)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
        public ItemInfoID FindByID2(long id2)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).ID2 == id2)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
    }
    public class ListItemInfoList : List<ListItemInfo>
    {
        public ListItemInfoList() { }
        public bool Exist(long id1, long id2, long id3)
        {
            return Find(id1, id2, id3) != null;
        }
        /// <summary>
        /// All three ids must match; the single-id finders below return the first item with that id
        /// whatever the other ids are.
        /// </summary>
        public ListItemInfo Find(long id1, long id2, long id3)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).ID1 == id1 && this.ElementAt(i).ID2 == id2 && this.ElementAt(i).ID3 == id3)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
        public ListItemInfo FindByID2(long id2)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).ID2 == id2)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
        public ListItemInfo FindByID3(long id3)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this.ElementAt(i).ID3 == id3)
                {
                    return this.ElementAt(i);
                }
            }
            return null;
        }
    }
}
