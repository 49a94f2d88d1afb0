/*
 * Attaches one string, read back through Tag, to a property or field; enum members count as
 * fields.
 */
using System;

namespace SELTARIX.Library.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class TagAttribute : Attribute
    {
        public string Tag { get; set; }
 
        public TagAttribute(string name)
        {
            this.Tag = name;
        }
    }
}
