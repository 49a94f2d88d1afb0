/*
 * Marker attribute with no data, so only its presence can matter.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    public class CloneOptionalAttribute : Attribute
    {
        public CloneOptionalAttribute()
        {
        }
    }


}
