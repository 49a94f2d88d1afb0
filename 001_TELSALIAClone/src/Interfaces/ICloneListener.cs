/*
 * Callback contract for cloning. ProcessProperty receives a property's name, type, behaviour,
 * value and source. AddItem and SetValue take the new item or value by ref, so the listener may
 * replace it.
 */
using TELSALIA.Clone.Classes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TELSALIA.Clone.Interfaces
{
    public interface ICloneListener
    {
        void ProcessProperty(string name, Type propertyType, CloneBehaviour cloneBehaviour, object value, object from, PropertyInfo fi);

        void AddItem(PropertyInfo fi, IEnumerable list, ref object newItem, CloneBehaviour behaviour);
        void SetValue(PropertyInfo fi, object instance, ref object value);
    }
}
