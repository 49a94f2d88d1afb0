/*
 * Wraps lists of long, short and double values. Their constructors copy from other lists, and
 * their ToString methods fold each value through strCombine with a separator.
 */
using System.Collections.Generic;

namespace SELTARIX.Library
{
    public class KeyLongList : List<long>
    {
        public KeyLongList()
        { }
        public KeyLongList(params long[] ids)
        {
            foreach (var id in ids)
            {
                Add(id);
            }
        }
        public KeyLongList(List<long> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                Add(ids[i]);
            }
        }
        /// <summary>
        /// Keeps only each ID and drops Type.
        /// </summary>
        public KeyLongList(List<ListItemInfoType> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                Add(ids[i].ID);
            }
        }
        /// <summary>
        /// An overload, not an override: calls made through an object or List&lt;long&gt; reference
        /// reach the inherited ToString instead.
        /// </summary>
        public string ToString(string separator = ", ")
        {
            var ret = "";
            foreach (var i in this)
            {
                ret = ret.strCombine(i.ToString(), separator);
            }
            return ret;
        }
    }

    public class KeyShortList : List<short>
    {
        public KeyShortList()
        { }
        public KeyShortList(List<short> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                Add(ids[i]);
            }
        }
        public override string ToString()
        {
            var ret = "";
            foreach (short i in this)
            {
                // Widens each short to long before formatting it.
                long l = i;
                ret = ret.strCombine(l.ToString(), ", ");
            }
            return ret;
        }
    }

    public class KeyDoubleList : List<double>
    {
        public KeyDoubleList()
        { }
        public override string ToString()
        {
            var ret = "";
            foreach (var i in this)
            {
                // The cast truncates toward zero, so 2.9 prints as 2 and -1.5 as -1.
                var v = (long)i;
                ret = ret.strCombine(v.ToString(), ", ");
            }
            return ret;
        }
    }
}
