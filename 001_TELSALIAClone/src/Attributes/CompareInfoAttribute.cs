/*
 * Attribute with one Compare switch that starts true unless set otherwise.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    public class CompareInfoAttribute : Attribute
    {
        public bool Compare { get; set; }

        public CompareInfoAttribute()
        {
            Compare = true;
        }
    }
}
