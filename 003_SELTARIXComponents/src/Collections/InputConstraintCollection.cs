using System;
using System.Collections.ObjectModel;

namespace SELTARIX.Components.Collections
{
    /// <summary>
    /// A rule a field's value must keep when the input table writes it; Message is reported when
    /// Check returns false. A rule with a Condition applies only while the condition holds.
    /// </summary>
    public class InputConstraint
    {
        public InputConstraint(Func<object, bool> check, string message)
        {
            Check = check;
            Message = message;
        }

        public Func<object, bool> Check { get; set; }
        public string Message { get; set; }
        public Func<bool> Condition { get; set; }
    }

    /// <summary>
    /// The rules of one field, checked on write when the input table has AutoConstraints on.
    /// </summary>
    public class InputConstraintCollection : Collection<InputConstraint>
    {
        public InputConstraintConditional If(Func<bool> condition)
        {
            return new InputConstraintConditional(this, condition);
        }
    }

    /// <summary>
    /// Adds rules to a collection that apply only while the condition holds.
    /// </summary>
    public class InputConstraintConditional
    {
        protected InputConstraintCollection collection;
        protected Func<bool> condition;

        public InputConstraintConditional(InputConstraintCollection collection, Func<bool> condition)
        {
            this.collection = collection;
            this.condition = condition;
        }

        public InputConstraintConditional Add(InputConstraint constraint)
        {
            constraint.Condition = condition;
            collection.Add(constraint);
            return this;
        }
    }
}
