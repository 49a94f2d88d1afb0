/*
 * Holds key/text pairs for pick lists. KeyList keeps items that can be sorted by text ignoring
 * case, looked up by key, and given a keyless first entry. KeyStringList joins strings and passes
 * each one to the logger under a file name. Both build their text by folding items through
 * strCombine.
 */
using System.Collections;
using System.Collections.Generic;
using SELTARIX.Library.Logging;

namespace SELTARIX.Library
{
    public class KeyItem
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public override string ToString()
        {
            return Text + @"/" + Key;
        }
    }
    public class KeyItemEx
    {
        public long ID { get; set; }
        public string Key { get; set; }
        public string Info { get; set; }
        public string Text { get; set; }
        public long? FileID { get; set; }
        public object Object { get; set; }

        public override string ToString()
        {
            return Text + @"/" + Key;
        }
    }
    public class AlphaAscendingComparer : IComparer<KeyItem>
    {
        public int Compare(KeyItem a, KeyItem b)
        {
            // Upper-casing both texts makes the order ignore case, so "apple" and "Apple" compare
            // equal.
            return string.Compare(a.Text.ToUpper(), b.Text.ToUpper());
        }
    }
    public class KeyList : List<KeyItem>
    {
        public override string ToString()
        {
            var ret = "";
            foreach (var i in this)
            {
                ret = ret.strCombine(i.ToString(), ", ");
            }
            return ret;
        }
        /// <summary>
        /// Inserts at index 0 with a null Key, so the entry heads the list and Contains(null)
        /// returns true for it; a later Sort moves it by its text.
        /// </summary>
        public void AddGeneric(string text)
        {
            Insert(0, new KeyItem { Key = null, Text = text });
        }
        /// <summary>
        /// Declared with new, so it runs only when called through a KeyList reference; through a
        /// List&lt;KeyItem&gt; reference the base Sort runs instead.
        /// </summary>
        public new void Sort()
        {
            Sort(new AlphaAscendingComparer());
        }
        public new bool Contains(string key)
        {
            for (var i = 0; i < Count; i++)
            {
                if (key == this[i].Key)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Skips the pair when cutRandStr on text yields null or empty; the stored Text is the
        /// original text, not the result of cutRandStr.
        /// </summary>
        public void Add(string key, string text)
        {
            if (!string.IsNullOrEmpty(text.cutRandStr()))
            {
                Add(new KeyItem { Key = key, Text = text });
            }
        }
    }
    public class KeyStringList : List<string>
    {
        public override string ToString()
        {
            return ToString(", ");
        }
        public string ToString(string separator)
        {
            var ret = "";
            foreach (var i in this)
            {
                ret = ret.strCombine(i.ToString(), separator);
            }
            return ret;
        }
        /// <summary>
        /// Calls Logger.Add once per item, passing that item with a CRLF appended.
        /// </summary>
        public void SaveToFile(string filename)
        {
            foreach (var item in this)
            {
                Logger.Add(filename, item + "\r\n");
            }
        }
    }
}
