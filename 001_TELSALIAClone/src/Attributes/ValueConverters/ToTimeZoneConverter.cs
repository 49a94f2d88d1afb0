/*
 * Shifts a DateTime into another time zone with the library's ToTimeZone extension. For a string
 * target it returns the ToString text of the result; for any other target it returns the result
 * itself. Any value that is not a DateTime returns null.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using System;
using SELTARIX.Library;
using SELTARIX.Library.Extensions;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class ToTimezoneConverter : IValueConverter
    {
        protected string timezone;

        /// <summary>
        /// ValueConverterManager creates converters through Activator with this constructor; the
        /// zone then comes from the attribute's Parameters (first entry).
        /// </summary>
        public ToTimezoneConverter()
        {
        }

        public ToTimezoneConverter(string timezone)
        {
            this.timezone = timezone;
        }

        public object Convert(object value, Type toType, ConvertArgs args)
        {
            if (value is DateTime)
            {
                // A non-empty Parameters array overrides the field. The null-conditional
                // comparison is false when args or Parameters is null, so the field is used then.
                // The first entry must be a string, or the cast throws.
                var timezone = args?.Parameters?.Length > 0 ? (string)args.Parameters[0] : this.timezone;
                if (toType == typeof(string))
                {
                    return ((DateTime)value).ToTimeZone(timezone).ToString();
                }
                else
                {
                    return ((DateTime)value).ToTimeZone(timezone);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
