/*
 * Wraps a month number so it displays as its month name and counts as equal to any other MonthItem
 * holding the same number.
 */
using System;

namespace SELTARIX.Components.Classes
{
    public class MonthItem
    {
        public int Value { get; set; }

        public MonthItem(int value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return SELTARIX.Library.DateUtils.MonthName(Value, false);
        }

        public override bool Equals(object obj)
        {
            if (obj is MonthItem) {
                return (obj as MonthItem).Value.Equals(Value);
            }
            // A null or non-MonthItem argument is never equal, because Object.Equals compares
            // references.
            return base.Equals(obj);
        }
    }
}
