/*
 * Converter that turns a byte array into a List of bytes with the same values. Any other value or
 * target type returns null, which ValueConverterManager reads as "not handled" and then tries its
 * next converter.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class ByteArrayToByteListConverter : IValueConverter
    {
        public object Convert(object value, Type toType, ConvertArgs args)
        {
            if (value is byte[] && toType == typeof(List<byte>))
            {
                return (value as byte[]).ToList();
            }
            else
            {
                return null;
            }
        }

    }
}
