using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELTARIX.Library
{
    /// <summary>
    /// compares a propertyname and its value
    /// usage:
    /// List&lt;Employee&gt; employees = GetEmployees();
    /// 
    ///     List&lt;Employee&gt; distinctEmployees = employees.Distinct(new PropertyComparer&lt;Employee&gt;("CustomerID")).ToList();
    /// </summary>
    public class PropertyComparer<T> : IEqualityComparer<T>

    {

        private PropertyInfo _PropertyInfo;

        /// <summary>
        /// Creates a new instance of PropertyComparer.
        /// </summary>
        /// <param name="propertyName">The name of the property on type T 
        /// to perform the comparison on.</param>

        public PropertyComparer(string propertyName)
        {

            //store a reference to the property info object for use during the comparison
            _PropertyInfo = typeof(T).GetProperty(propertyName,
                BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public);
            // A bad property name fails here, when the comparer is built, and not during the
            // comparison.
            if (_PropertyInfo == null)
            {
                throw new ArgumentException(string.Format(
                "{0} is not a property of type {1}.", propertyName, typeof(T)));
            }
        }
        #region IEqualityComparer<T> Members

        /// <summary>
        /// Two null values count as equal. A null and a non-null value never do.
        /// </summary>
        public bool Equals(T x, T y)
        {

            //get the current value of the comparison property of x and of y
            object xValue = _PropertyInfo.GetValue(x, null);
            object yValue = _PropertyInfo.GetValue(y, null);
            //if the xValue is null then we consider them equal if and only if yValue is null

            if (xValue == null)
            {
                return yValue == null;
            }

            // Object.Equals is used, so boxed values of different types are not equal, for example
            // int 1 and long 1.
            return xValue.Equals(yValue);
        }

        /// <summary>
        /// This must agree with Equals. Null values all hash to 0, and non-null values use their
        /// own hash, so values that are equal always produce the same hash.
        /// </summary>
        public int GetHashCode(T obj)
        {

            //get the value of the comparison property out of obj
            object propertyValue = _PropertyInfo.GetValue(obj, null);
            if (propertyValue == null)
            {
                return 0;
            }

            else
            {
                return propertyValue.GetHashCode();
            }
        }

        #endregion
    }
}
