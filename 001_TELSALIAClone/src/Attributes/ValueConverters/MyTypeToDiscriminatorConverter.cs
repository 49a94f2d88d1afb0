/*
 * For a string target, returns the short type name of args.From rather than of value, using
 * GetTypeNoProxy; a Shop.Order source gives "Order". Other targets return null.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using TELSALIA.Clone.Extensions;
using System;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class MyTypeToDiscriminatorConverter : IValueConverter
    {
        public virtual object Convert(object value, Type toType, ConvertArgs args)
        {
            if (toType == typeof(string))
            {
                return args.From.GetTypeNoProxy().Name;
            }
            else
            {
                return null;
            }
        }
    }

}
