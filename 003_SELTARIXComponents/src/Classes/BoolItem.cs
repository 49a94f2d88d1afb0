/*
 * Wraps a bool for list display, showing it as localized text through _ and comparing items by
 * their value.
 */
using System;
using SELTARIX.Library;
using System.Linq.Expressions;
using SELTARIX.Locale;
using static SELTARIX.Locale.Texts;

namespace SELTARIX.Components.Classes
{
    public class BoolItem
    {
        public bool Value
        {
            get;
            set;
        }
        public BoolItem(bool value)
        {
            Value = value;
        }
        public override string ToString()
        {
            return Value
                        ? _("Ja")
                        : _("Nein");
        }
        /// <summary>
        /// Equal to any BoolItem with the same Value. Other objects fall back to reference
        /// equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BoolItem)
                return (obj as BoolItem).Value.Equals(Value);
            return base.Equals(obj);
        }
    }
}
