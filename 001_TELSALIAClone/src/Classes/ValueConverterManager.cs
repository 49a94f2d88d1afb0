/*
 * Runs chains of IValueConverter. Each Convert overload creates its converters by reflection and
 * returns the first non-null result, so null means "not converted" and no converter can return
 * null as a real value. The PropertyInfo overload gathers ValueConverter attributes in priority
 * order and passes them to the attribute overload. CreateInstance uses the chain to read a stored
 * type name from an object and instantiate that type.
 */
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TELSALIA.Clone.Classes
{
    public static class ValueConverterManager
    {
        /// <summary>
        /// Candidate order sets priority: converters listed in args come first, then attributes on
        /// each property, on each property's type, on toType, and finally on the runtime type of
        /// value.
        /// </summary>
        public static object Convert(object value, Type toType, ConvertArgs args, params PropertyInfo[] properties)
        {
            List<ValueConverterAttribute> valueConverterAttributes = new List<ValueConverterAttribute>();
            if (args.Converters != null)
            {
                valueConverterAttributes.AddRange(args.Converters.ToList().ConvertAll(m => new ValueConverterAttribute(m)));
            }

            // [ValueConverter] may be repeated, so every one declared is read (SyncHelper's
            // in-memory MyPropertyInfo gives null here).
            foreach (PropertyInfo pi in properties)
            {
                valueConverterAttributes.AddRange(pi.GetCustomAttributes<ValueConverterAttribute>() ?? new ValueConverterAttribute[0]);

                valueConverterAttributes.AddRange(pi.PropertyType.GetCustomAttributes<ValueConverterAttribute>());
            }

            valueConverterAttributes.AddRange(toType.GetCustomAttributes<ValueConverterAttribute>());

            valueConverterAttributes.AddRange(value.GetType().GetCustomAttributes<ValueConverterAttribute>());

            // With nothing declared anywhere, callers get null, just as for a failed conversion.
            if (valueConverterAttributes.Count == 0)
            {
                return null;
            }

            // Distinct relies on Attribute value equality, so an identical declaration reached
            // twice, for example on a property and on its type, is tried once.
            return Convert(value, toType, args, valueConverterAttributes.Distinct().ToArray());
        }

        public static object Convert(object value, Type toType, ConvertArgs args, params ValueConverterAttribute[] valueConverterAttributes)
        {
            foreach (ValueConverterAttribute valueConverterAttribute in valueConverterAttributes)
            {
                // A new converter is created on every attempt, so the converter type needs a
                // public parameterless constructor.
                IValueConverter valueConverter = Activator.CreateInstance(valueConverterAttribute.ValueConverter) as IValueConverter;
                // The shared args is overwritten for each attribute, so every converter sees only
                // its own Parameters, and args afterwards keeps those of the last attribute tried.
                args.Parameters = valueConverterAttribute.Parameters;
                object obj = valueConverter.Convert(value, toType, args);
                if (obj != null)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-non-null chain over plain converter types; args.Parameters is left as the
        /// caller set it.
        /// </summary>
        public static object Convert(object value, Type toType, ConvertArgs args, params Type[] types)
        {
            foreach (Type type in types)
            {
                IValueConverter valueConverter = Activator.CreateInstance(type) as IValueConverter;
                object convertedvalue = valueConverter.Convert(value, toType, args);
                if (convertedvalue != null)
                {
                    return convertedvalue;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an instance of the type named in obj's type-name property when present,
        /// otherwise of type. SingleOrDefault throws if more than one property carries
        /// MyTypeToStringValueConverter or a subclass of it.
        /// </summary>
        public static object CreateInstance(Type type, object obj)
        {
            PropertyInfo pi = obj.GetType().GetProperties().SingleOrDefault(m => m.GetCustomAttributes<ValueConverterAttribute>().Any(mm => mm.ValueConverter == typeof(Attributes.ValueConverters.MyTypeToStringValueConverter) || mm.ValueConverter.IsSubclassOf(typeof(Attributes.ValueConverters.MyTypeToStringValueConverter))));
            if (pi != null && pi.GetValue(obj) != null)
            {
                // The string-to-Type conversion runs through that property's converters; with
                // MyTypeToStringValueConverter, "Shop.Order, Shop" resolves through Type.GetType.
                Type type1 = Convert(pi.GetValue(obj), typeof(Type), new ConvertArgs(), new PropertyInfo[] { pi }) as Type;
                if (type1 != null)
                {
                    // A resolved type takes precedence over type, so a stored subclass name yields
                    // that subclass.
                    return Activator.CreateInstance(type1);
                }
            }

            return Activator.CreateInstance(type);
        }
    }
}
