/*
 * Carries the context handed to value converters: data settings and context, converter types,
 * extra parameters, the source and target objects, and the target's current value. SyncHelper
 * fills one per run and overwrites CurrentValue before each conversion.
 */
using TELSALIA.Clone.Interfaces;
using System;
using System.Reflection;
using SELTARIX.Library;

namespace TELSALIA.Clone.Classes
{
    public class ConvertArgs
    {
        public ConvertArgs()
        {
        }

        /// <summary>
        /// Copies eight properties by reference, so the arrays stay shared with other. Instance,
        /// Properties, Currency and Property stay unset.
        /// </summary>
        public ConvertArgs(ConvertArgs other)
        {
            DataSettings = other.DataSettings;
            DataContext = other.DataContext;
            CurrentValue = other.CurrentValue;
            Converters = other.Converters;
            Parameters = other.Parameters;
            From = other.From;
            To = other.To;
            Tag = other.Tag;
        }
        public ConvertArgs(ConvertArgs other, object from) : this(other)
        {
            From = from;
        }

        public IDataSettings DataSettings { get; set; }
        public IDataContext DataContext { get; set; }
        public object CurrentValue { get; set; }
        public Type[] Converters { get; set; }
        public object[] Parameters { get; set; }
        public object From { get; set; }
        public object To { get; set; }
        public object Tag { get; set; }
        public object Instance { get; set; }
        public string[] Properties { get; set; }
        public Currency Currency { get; set; }
        public PropertyInfo Property { get; set; }

    }
}
