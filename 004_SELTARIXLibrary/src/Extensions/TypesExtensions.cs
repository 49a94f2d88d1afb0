/*
 * Reads DescriptionAttribute entries from a type, including inherited ones, to get a display text
 * for a given TextQuantifier, falling back to the type's own name.
 */
using System;
using System.Linq;
using SELTARIX.Locale;
using static SELTARIX.Locale.Texts;

namespace SELTARIX.Library.Extensions
{
    public static class TypesExtensions
    {
        public static System.Collections.Generic.IEnumerable<T> Attributes<T>(this Type type, bool inherit) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }

        public static string GetDescription(this Type type)
        {
            var res = type.Attributes<DescriptionAttribute>(true).Where(m => m.Quantifier == TextQuantifier.None).ToArray();

            // The first attribute with Quantifier None is used; with none, the plain type name is
            // returned.
            return res.Length == 0 ? type.Name : res.First().Description;
        }

        public static string GetDescription(this Type type, TextQuantifier quantifier)
        {
            var res = type.Attributes<DescriptionAttribute>(true).Where(m => m.Quantifier == quantifier).ToArray();

            // Without a matching quantifier this falls back to the None description, and from
            // there to the type name.
            return res.Length == 0 ? type.GetDescription() : res.First().Description;
        }
    }
}
