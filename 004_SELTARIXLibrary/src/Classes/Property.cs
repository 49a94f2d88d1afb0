/*
 * Represents one named entry, holding the reflected property it came from, an assigned Value and
 * the value its expression produced when it was resolved. The copy constructors and Clone copy
 * Name, PropertyInfo and Value but leave ExpressionResult null. ToString gives Name, a space, then
 * Value.
 */
using System.Reflection;

namespace SELTARIX.Library.Classes
{
    public class Property
    {
        public string Name { get; set; }

        public PropertyInfo PropertyInfo { get; set; }

        public object Value { get; set; }


        public object ExpressionResult { get; set; }
        
        public Property()
        {
        }

        public Property(Property other)
        {
            Name = other.Name;
            PropertyInfo = other.PropertyInfo;
            Value = other.Value;
        }

        public Property(Property other, object value)
        {
            Name = other.Name;
            PropertyInfo = other.PropertyInfo;
            Value = value;
        }

        public virtual Property Clone()
        {
            return new Property(this);
        }

        public override string ToString()
        {
            return Name + " " + Value?.ToString();
        }
    }
}
