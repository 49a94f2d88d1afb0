/*
 * Wraps a struct value so lists show its Enums.Description and compare items by the wrapped value.
 */
using System;
using SELTARIX.Library;
using System.Linq.Expressions;

namespace SELTARIX.Components.Classes
{
    public class EnumItem<T> where T : struct
    {
        public T Value
        {
            get;
            set;
        }
        public EnumItem(T value)
        {
            Value = value;
        }
        public override string ToString()
        {
            return Enums.Description(Value);
        }
        /// <summary>
        /// Only an EnumItem of the same T compares by Value. Anything else uses reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is EnumItem<T>)
                return (obj as EnumItem<T>).Value.Equals(Value);
            return base.Equals(obj);
        }
    }
}
