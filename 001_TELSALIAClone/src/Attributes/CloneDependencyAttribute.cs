/*
 * Repeatable attribute for classes and properties that names other properties by string; with no
 * names given, Properties is an empty array, not null.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class CloneDependencyAttribute : Attribute
    {
        public string[] Properties { get; internal set; }

        public CloneDependencyAttribute(params string[] properties)
        {
            Properties = properties;
        }
    }
}
