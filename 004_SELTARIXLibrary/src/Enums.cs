using System;
using System.Linq;
using SELTARIX.Locale;

namespace SELTARIX.Library
{
    public static class Enums
    {
        /// <summary>
        /// The [Texts.Description] text of an enum value without a quantifier, else its name.
        /// </summary>
        public static string Description(object enumValue)
        {
            var field = enumValue.GetType().GetField(enumValue.ToString());
            var attrib = field?.GetCustomAttributes(typeof(Texts.DescriptionAttribute), false).Cast<Texts.DescriptionAttribute>()
                .FirstOrDefault(m => m.Quantifier == TextQuantifier.None);
            return attrib != null ? attrib.Description : enumValue.ToString();
        }
    }
}
