/*
 * Turns a type into a string and back. For a string target it writes args.From's full type name, a
 * comma, and its assembly's full name. For a string value with a Type target it resolves that name
 * with Type.GetType. ValueConverterManager.CreateInstance finds properties marked with this
 * converter to choose which type to instantiate.
 */
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Interfaces;
using TELSALIA.Clone.Extensions;
using System;

namespace TELSALIA.Clone.Attributes.ValueConverters
{
    public class MyTypeToStringValueConverter : IValueConverter
    {
        public virtual object Convert(object value, Type toType, ConvertArgs args)
        {
            if (toType == typeof(string))
            {
                return args.From.GetTypeNoProxy().FullName + ", " + args.From.GetTypeNoProxy().Assembly.FullName;
            }
            else if (value is string && toType == typeof(Type))
            {
                Type type = Type.GetType(value as string);
                if (type == null)
                {
                    // An unresolvable name throws instead of returning null, so the manager never
                    // falls through to another converter.
                    throw new Exception("No valid Type: " + (value as string));
                }

                return type;
            }

            return null;
        }

    }
}
