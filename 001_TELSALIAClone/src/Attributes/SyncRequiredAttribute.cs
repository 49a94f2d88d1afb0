/*
 * Two empty marker attributes whose meaning comes only from being present.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    public class SyncRequiredAttribute : Attribute
    {
        public SyncRequiredAttribute()
        { }
    }

    public class SyncWithStorage : Attribute
    {
        public SyncWithStorage()
        { }
    }
}
