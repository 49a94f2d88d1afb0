/*
 * For a string target, returns the namespace-qualified type name of args.From and ignores value; a
 * Shop.Order source gives "Shop.Order". Non-string targets return null.
 */
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using System;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class MyTypeToNameValueConverter : IValueConverter
    {
        public virtual object Convert(object value, Type toType, ConvertArgs args)
        {
            if (toType == typeof(string))
            {
                return args.From.GetTypeNoProxy().FullName;
            }
            else
            {
                return null;
            }
        }
    }

}
