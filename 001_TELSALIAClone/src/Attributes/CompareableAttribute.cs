using System;

namespace TELSALIA.Clone.Attributes
{
    /// <summary>
    /// This attribute indicates that this class should be compared with another
    /// comparable class.
    /// </summary>
    public class CompareableAttribute : Attribute
    {
        public CompareableAttribute()
        { }
    }
}
