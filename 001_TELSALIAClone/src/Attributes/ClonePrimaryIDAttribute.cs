/*
 * Marker attribute without data, so only its presence can matter.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    public class ClonePrimaryIDAttribute : Attribute
    {
        public ClonePrimaryIDAttribute()
        { }
    }
}
