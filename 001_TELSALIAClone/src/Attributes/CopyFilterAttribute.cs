/*
 * Abstract, repeatable attribute base whose subclasses implement CanCopy for an object, given data
 * settings and a data context.
 */
using TELSALIA.Clone.Interfaces;
using System;

namespace TELSALIA.Clone.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class CopyFilterAttribute : Attribute
    {
        public abstract bool CanCopy(IDataSettings dataSettings, IDataContext dataContext, object obj);
    }
}
