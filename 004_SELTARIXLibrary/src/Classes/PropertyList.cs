/*
 * Keeps a list of Property items whose names come from member-access lambdas over T. Callers can
 * write m => m.Address.City instead of the string "Address.City" to add, set and read values.
 * Resolve turns a lambda or a property name into a fresh item and raises ResolveProperty, so a
 * handler can rename it. Every keyed operation then matches items by Name. Lookups use Single or
 * SingleOrDefault, so two items with the same Name throw InvalidOperationException, and Get,
 * GetValue and the string GetValue also throw when nothing matches. PropertyList<T> fixes the item
 * type to Property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using SELTARIX.Library.Logging;



namespace SELTARIX.Library.Classes
{
    /// <summary>
    /// The result argument is the value read through the property, and name is passed by ref so a
    /// handler can replace the name the new item receives.
    /// </summary>
    public delegate void ResolvePropertyHandler(object sender, PropertyInfo pi, object result, ref string name);


    public class PropertyList<T> : PropertyList<T, Property> where T : class, new()
    {
        public PropertyList()
        {

        }

        public PropertyList(PropertyList<T> other) : base(other)
        {
        }
    }

    public class PropertyList<T, I> : List<I> where T : class, new() where I : Property, new()
    {

        public event ResolvePropertyHandler ResolveProperty;

        public PropertyList()
        {

        }

        public PropertyList(PropertyList<T> other) : base(other.OfType<I>())
        {
            this.ResolveProperty = other.ResolveProperty;
        }

        public I 
            Resolve<U>(Expression<Func<T, U>> expression)
        {
            // A value-type property comes wrapped in a Convert to the result type.
            var mem = ((expression.Body.NodeType == ExpressionType.Convert ? (expression.Body as UnaryExpression).Operand : expression.Body) as System.Linq.Expressions.MemberExpression);
            // Only a property access qualifies; a field access or a method call throws
            // ArgumentException.
            if (mem == null || !(mem.Member is PropertyInfo))
            {
                throw new ArgumentException("Expression is not a Property", "expression");
            }
            var pi = mem.Member as PropertyInfo;
            string name = "";
            // Walks the member chain outwards from the last member. For example, m =>
            // m.Address.City yields "City", then "Address.City", and the walk stops at the lambda
            // parameter.
            for (var m = mem; m != null; m = m.Expression as MemberExpression)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    name = "." + name;
                }
                 name = m.Member.Name + name;
            }

            // Evaluates the lambda on a new T, so ExpressionResult is the value a freshly
            // constructed T holds. A path through a member that is null on a new T throws
            // NullReferenceException.
            T tInstance = new T();
            var func = expression.Compile();
            U result = func(tInstance);

            if (ResolveProperty != null)
            {
                ResolveProperty(this, mem.Member as PropertyInfo, result, ref name);
            }

			    var prop = new I()
            {
                Name = name,
                PropertyInfo = pi,
                Value = null,
				ExpressionResult = result,
            };
            return prop;
        }


        /// <summary>
        /// Reads the named public property from the actual instance, so ExpressionResult is that
        /// instance's current value. A name with no such property leaves pi null, and the GetValue
        /// call then throws.
        /// </summary>
        public I Resolve(string name, object instance)
        {
            var pi = instance.GetType().GetProperty(name);
            var result  = pi.GetValue(instance, null);
            if (ResolveProperty != null)
            {
                ResolveProperty(this, pi, result, ref name);
            }

            var prop = new I()
            {
                Name = name,
                PropertyInfo = pi,
                Value = null,
				ExpressionResult = result,
            };
            return prop;
        }
        /// <summary>
        /// Removes the one item with that name and ignores a missing name; duplicates throw.
        /// </summary>
        public void Remove(string name)
        {
            var item = this.SingleOrDefault(m => m.Name == name);
            if (item != null)
            {
                this.Remove(item);
            }
        }

        public I 
            Add<U>(Expression<Func<T, U>> expression)
        {
            I prop = Resolve(expression);

            this.Add(prop);
            return prop;
        }

        /// <summary>
        /// Joins both items' ToString forms and strips all spaces. Because Value is null, m =&gt;
        /// m.Start and m =&gt; m.End give "Start ;to:End ", which becomes "Start;to:End".
        /// </summary>
        public string GetKey<U>(Expression<Func<T, U>> expressionFrom, Expression<Func<T, U>> expressionTo)
        {
            I propFrom = Resolve(expressionFrom);
            I propTo = Resolve(expressionTo);
            return string.Format("{0};to:{1}", propFrom, propTo).Replace(" ", null);
        }

        public I 
            Add<U>(Expression<Func<T, U>> expressionFrom, Expression<Func<T, U>> expressionTo = null)
        {
            if (expressionTo == null)
            {
                return Add(expressionFrom);
            }
            // With a target lambda, the added item is a bare key item named by GetKey, with no
            // PropertyInfo, Value or ExpressionResult.
            var propFrom = Resolve(expressionFrom);
            var propTo = Resolve(expressionTo);
            var key = GetKey(expressionFrom, expressionTo);
            I prop = new I()
            {
                Name = key
            };

            this.Add(prop);
            return prop;
        }

        public I Add<U>(Expression<Func<T, U>> expression, object value)
        {
            I prop = Resolve(expression);
            prop.Value = value;
            this.Add(prop);
            return prop;
        }

        /// <summary>
        /// Updates the existing item with the resolved name, or adds a new one that holds value.
        /// </summary>
        public I Set<U>(Expression<Func<T, U>> expression, object value)
        {
            I find = Resolve(expression);
            var prop = this.SingleOrDefault(m => m.Name == find.Name);
            if (prop == null)
            {
               return Add<U>(expression, value); 
               
            }
            prop.Value = value;
            return prop;
        }

        public I Add(string name, object value, object exressionResult = null)
        {
            I prop = new I()
            {
                Name = name,
                Value = value,
				ExpressionResult = exressionResult,
            };
            this.Add(prop);
            return prop;
        }

        public I Add(string name)
        {
            I prop = new I()
            {
                Name   = name,
                };
            this.Add(prop);
            return prop;
        }

        public void 
            SetValue<U>(Expression<Func<T, U>> expression, string value)
        {
            I find = Resolve(expression);
            var prop = this.SingleOrDefault(m => m.Name == find.Name);
            if (prop == null)
            {
                prop = Add(expression);
            }
            prop.Value = value;
        }

        /// <summary>
        /// Matches by the given item's Name and, when none exists, adds a Clone of it, so the
        /// caller's own instance is not inserted.
        /// </summary>
        public void SetValue(I prop, string value)
        {
            var find =  this.SingleOrDefault(m => m.Name == prop.Name);
            if ( find == null)
            {
                find = prop.Clone() as I;
                this.Add(find);
            }
            find.Value = value;
        }


        public I Get<U>(Expression<Func<T, U>> expression)
        {
            I find = Resolve(expression);
            return this.Single(m => m.Name == find.Name);
        }

        public I Get(string name )
        {
            return this.SingleOrDefault(m => m.Name == name);
        }

        public object GetValue<U>(Expression<Func<T, U>> expression)
        {
            I find = Resolve(expression);
            return this.Single(m => m.Name == find.Name).Value;
        }

        /// <summary>
        /// The lambda returns object, so value-type properties arrive wrapped in Convert, which
        /// Resolve unwraps. A missing item returns defaultValue. A present item's Value is cast
        /// directly to R, which throws InvalidCastException when it holds another type.
        /// </summary>
        public R GetValueOrDefault<R>(Expression<Func<T, object>> expression, R defaultValue = default(R))
        {
            I find = Resolve(expression);
            var found = this.SingleOrDefault(m => m.Name == find.Name);
            if (found == null)
            {
                return defaultValue;
            }
            return (R)found.Value;
        }

        /// <summary>
        /// Throws NullReferenceException when the item's Value is null.
        /// </summary>
        public string GetStringValue<U>(Expression<Func<T, U>> expression)
        {
           return GetValue(expression).ToString();
        }


        /// <summary>
        /// Returns null when the value is not a T0, and throws when no item has that name.
        /// </summary>
        public T0 GetValue<T0>(string name) where T0 : class
        {
            return this.Single(m => m.Name == name).Value as T0;

        }
    }
}
