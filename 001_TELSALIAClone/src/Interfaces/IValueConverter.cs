/*
 * Converter contract; returning null tells ValueConverterManager to try the next converter.
 */
using TELSALIA.Clone.Classes;
using System;

namespace TELSALIA.Clone.Interfaces
{
    public interface IValueConverter
    {
        object Convert(object value, Type toType, ConvertArgs args);
    }
}
