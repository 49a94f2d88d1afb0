/*
 * Turns any IDisplayable into its display name for args.DataSettings.LanguageID, whatever toType
 * is. A null name becomes an empty string, so the result still counts as handled. Any other value
 * returns null.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using System;


namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class IDisplayableToStringConverter : IValueConverter
    {

        public object Convert(object value, Type toType, ConvertArgs args)
        {
            if (value is IDisplayable)
            {
                return (value as IDisplayable).GetDisplayName(args.DataSettings.LanguageID)??"";
            }
            else
            {
                return null;
            }
        }
    }
}
