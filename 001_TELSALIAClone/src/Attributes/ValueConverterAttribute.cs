/*
 * Repeatable attribute naming a converter type that ValueConverterManager creates by reflection;
 * the manager passes the optional Parameters to that converter through ConvertArgs.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class ValueConverterAttribute : Attribute
    {
        public Type ValueConverter { get; set; }
        public object[] Parameters { get; set; }

        public ValueConverterAttribute(Type valueConverter)
        {
            ValueConverter = valueConverter;
        }
    }
}
