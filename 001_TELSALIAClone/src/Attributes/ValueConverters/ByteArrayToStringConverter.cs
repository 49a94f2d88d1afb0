/*
 * Two-way converter between byte arrays and strings that leaves the encoding to the library's
 * Strings helpers. Every other combination of value and target type returns null, so
 * ValueConverterManager moves on to its next converter.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using System;
using SELTARIX.Library;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class ByteArrayToStringConverter : IValueConverter
    {
        public object Convert(object value, Type toType, ConvertArgs args)
        {
            if (value is byte[] && toType == typeof(string))
            {
                return Strings.ByteArrayToString(value as byte[]);
            }
            else if (value is string && toType == typeof(byte[]))
            {
                return Strings.StringToByteArray(value as string);
            }
            else
            {
                return null;
            }
        }

    }
}
