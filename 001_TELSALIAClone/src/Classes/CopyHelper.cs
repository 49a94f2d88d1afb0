namespace TELSALIA.Clone.Classes
{
    using TELSALIA.Clone.Attributes;
    using TELSALIA.Clone.Classes;
    using TELSALIA.Clone.Exceptions;
    using TELSALIA.Clone.Extensions;
    using TELSALIA.Clone.Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using SELTARIX.Library;
    using SELTARIX.Library.Logging;

    /// <summary>
    /// Copies between the from and to objects. FromSource fills the target from the source;
    /// ToSource writes target values back into the source and merges lists.
    /// </summary>
    public class CopyHelper : Helper
    {                
        protected IDataContext dataContext;
       
        /// <summary>
        /// Called to get the value of property
        /// </summary>
        public Func<PropertyInfo, object, object> GetValueFunc { get; set; }
        public Func<object, object, bool> CompareFunc { get; set; }
        public Action<PropertyInfo, /*to*/PropertyInfo, object, object> CopiedFunc { get; set; }

        protected void setValue(PropertyInfo fi, object instance, object value)
        {
            // A null value for an INullable property that already holds an instance calls SetNull
            // on that instance instead of replacing it, so the existing object is kept.
            if (value == null && fi.PropertyType.GetInterface("TELSALIA.Clone.Interfaces.INullable") != null && fi.GetValue(instance) != null)
            {
                (fi.GetValue(instance) as TELSALIA.Clone.Interfaces.INullable).SetNull();
            }
            else
            {
                fi.SetValue(instance, value);
            }

            // The counter counts every assignment made through this method, including SetNull
            // calls.
            setValueCounter++;
        }

        /// <summary>
        /// Shared by reference with nested helpers, so a type added here during a copy affects the
        /// nested copies too.
        /// </summary>
        public List<Type> NotAllowedTypes = new List<Type>();

        public CopyHelper(object from, object to, IDataSettings dataSettings = null, IDataContext dataContext = null, ILogger logger = null)
            : base(from, to, dataSettings, logger)
        {            
            this.dataContext = dataContext;
        }

        protected virtual void copied(PropertyInfo fi, PropertyInfo toFi, object value, object newValue)
        {
            if (CopiedFunc != null)
                CopiedFunc(fi, toFi, value, newValue);
        }

        /// <summary>
        /// A non-null result from GetValueFunc replaces the reflected value; a null result falls
        /// back to reading the property.
        /// </summary>
        protected virtual object getValue(PropertyInfo fi, object instance)
        {
            if (this.GetValueFunc != null)
            {
                var x = GetValueFunc(fi, instance);
                if (x != null)
                    return x;
            }

            return fi.GetValue(instance);
        }

        /// <summary>
        /// Convert OBJECT
        /// </summary>
        public object FromSource(string[] properties = null)
        {
            var toProperties = to
                .GetType()
                .GetProperties()
                .Where(m => m.CanWrite)
                .ToArray();

            var logger = Logger.CreateChildLogger(this.logger, this, "FromSource(" + to.GetType().Name + ")");

            var args = new ConvertArgs
            {
                DataContext = dataContext,
                DataSettings = dataSettings,
                From = from,
                To = to,
                Properties = properties,
            };

            foreach (var toFi in toProperties)
            {
                // A name ending in "ID" passes the filter even when not listed, so key properties
                // are always copied; "*" selects all and "Name*" selects a property and its nested
                // paths.
                if (properties != null && !toFi.Name.EndsWith("ID")
                    && !properties.Contains(toFi.Name)
                    && !properties.Contains("*")
                    && !properties.Contains(toFi.Name + "*")
                    )
                    continue;


                args.Property = toFi;

                var fi = resolvePropertyInfo(toFi, from);

                if (fi == null)
                    continue;

                var cloneAttribute = Attribute.GetCustomAttribute(fi, typeof(CloneAttribute)) as CloneAttribute;
                var copyAttribute = Attribute.GetCustomAttribute(fi, typeof(CopyAttribute)) as CopyAttribute;

                // Clone and CopyFilter attributes on the property take precedence; the ones on the
                // property's type apply only when the property has none.
                if (cloneAttribute == null)
                    cloneAttribute = Attribute.GetCustomAttribute(fi.PropertyType, typeof(CloneAttribute)) as CloneAttribute;

                if (copyAttribute == null)
                    copyAttribute = new CopyAttribute(CopyBehaviour.Copy);

                var filterAttributes = fi.GetCustomAttributes<CopyFilterAttribute>();

                if (filterAttributes.Count() == 0)
                    filterAttributes = fi.PropertyType.GetCustomAttributes<CopyFilterAttribute>();

                if (copyAttribute.Behaviour != CopyBehaviour.Skip)
                {
                    // Any target property whose type is one of NotAllowedTypes, or derives from
                    // one, aborts the whole copy with an exception.
                    NotAllowedTypes.ForEach(m =>
                    {
                        if (toFi.PropertyType.IsSubclassOf(m) || toFi.PropertyType == m)
                        {
                            throw new Exception("Type not allowed: " + toFi.PropertyType);
                        }
                    });

                    var fiName = fi.Name;
                    var fiToName = toFi.Name;

                    var logger1 = Logger.CreateChildLogger(logger, name: fi.Name);
                    Logger.LogVar(logger1, "Name", fiName);
                    Logger.LogVar(logger1, "Type", fi.PropertyType);

                    if (cloneAttribute == null)
                        cloneAttribute = new CloneAttribute(CloneBehaviour.Copy);

                    Logger.LogVar(logger1, "cloneAttribute.Behaviour", cloneAttribute.Behaviour);

                    var value = getValue(fi, from);

                    if (value != null)
                    {
                        var newValue = ValueConverterManager.Convert(value, toFi.PropertyType, args, toFi, fi);

                        if (newValue != null)
                        {
                            // Deleted class values are skipped unless the Copy attribute asks for
                            // deleted items; the converter has already run, but nothing is
                            // assigned.
                            if (value.GetType().IsClass && !copyAttribute.WithDeleted && isDeleted(value))
                                continue;

                            try
                            {
                                checkOwner(value, dataSettings, this.logger);
                                // A NullValue result from a converter stands for an explicit null
                                // and is assigned as null.
                                copied(fi, toFi, value, newValue is NullValue ? null : newValue);
                                toFi.SetValue(to, newValue is NullValue ? null : newValue);
                            }
                            catch (Exceptions.SupplierNotFoundException ex)
                            {
                                // A missing supplier is fatal only when the target property is
                                // marked SyncRequired; otherwise the property is set to null.
                                if (toFi.GetCustomAttribute<SyncRequiredAttribute>() != null)
                                    throw new Exceptions.RequiredFieldException(string.Format("Required property {0} not defined.", toFi.Name));
                                copied(fi, toFi, value, null);
                                toFi.SetValue(to, null);
                            }                            
                        }
                        else if (value is string)
                        {
                            copied(fi, toFi, value, value);
                            setValue(toFi, to, value);
                        }
                        else if (value is byte[])
                        {
                            copied(fi, toFi, value, value);
                            setValue(toFi, to, value);
                        }
                        else if (value is IEnumerable)
                        {
                            var listType = toFi.PropertyType;
                            // The target property is assumed to be generic with its item type
                            // first; an interface type such as IList<T> is built as List<T>.
                            var listItemType = listType.GetGenericArguments().First();

                            if (listType.IsInterface)
                                listType = typeof(List<>).MakeGenericType(listItemType);

                            var listInstance = Activator.CreateInstance(listType);

                            foreach (var v in value as IEnumerable)
                            {
                                try
                                {
                                    checkOwner(v, dataSettings, this.logger);

                                    // Each item is checked in order: ownership, deleted flag, then
                                    // every CopyFilter must allow it before it is converted.
                                    if (!copyAttribute.WithDeleted && isDeleted(v))
                                        continue;

                                    if (filterAttributes.Any(m => !m.CanCopy(dataSettings, dataContext, v)))
                                        continue;

                                    var newItem = ValueConverterManager.Convert(v, listItemType, args, toFi, fi);

                                    if (newItem == null)
                                    {
                                        // With no converter, strings and longs are converted
                                        // directly and any other item type is copied recursively
                                        // into a new instance.
                                        if (listItemType == typeof(string))
                                        {
                                            newItem = Convert.ToString(v);
                                        }
                                        else if (listItemType == typeof(long))
                                        {
                                            newItem = Convert.ToInt64(v);
                                        }
                                        else
                                        {
                                            // GetType() is used so that nested copies are made by
                                            // the same derived helper class; that class needs a
                                            // matching five-argument constructor.
                                            var cp = Activator.CreateInstance(GetType(),
                                            v,
                                            Activator.CreateInstance(listItemType),
                                            dataSettings,
                                            dataContext,
                                            this.logger) as CopyHelper;

                                            cp.CopiedFunc = this.CopiedFunc;
                                            cp.NotAllowedTypes = this.NotAllowedTypes;
                                            // Paths are narrowed for the nested copy: with
                                            // properties {"Items.Name"} and property Items, the
                                            // child receives {"Name"}; with {"Items*"} it
                                            // receives null and copies all.
                                            newItem = cp.FromSource(properties == null || properties.Contains(toFi.Name + "*") ? null : properties.Where(m => m.StartsWith(toFi.Name + ".")).ToList().ConvertAll(m => m.Replace(toFi.Name + ".", null)).ToArray());
                                        }
                                    }

                                    copied(fi, toFi, v, newItem);
                                    listType.GetMethod("Add").Invoke(listInstance, new object[] { newItem });
                                }
                                catch (RequiredFieldException ex) { }
                                catch (SupplierNotFoundException ex) { }
                            }

                            setValue(toFi, to, listInstance);
                        }
                        else if (value.GetType().IsClass)
                        {
                            if (!copyAttribute.WithDeleted && isDeleted(value))
                                continue;

                            var cp = Activator.CreateInstance(GetType(),
                                value,
                                Activator.CreateInstance(toFi.PropertyType),
                                dataSettings,
                                dataContext,
                                this.logger) as CopyHelper;
                            cp.NotAllowedTypes = this.NotAllowedTypes;
                            cp.CopiedFunc = this.CopiedFunc;

                            try
                            {
                                checkOwner(value, dataSettings, this.logger);
                                var x = cp.FromSource(properties == null || properties.Contains(toFi.Name + "*") ? null : properties.Where(m => m.StartsWith(toFi.Name + ".")).ToList().ConvertAll(m => m.Replace(toFi.Name + ".", null)).ToArray());
                                copied(fi, toFi, value, x);
                                setValue(toFi, to, x);
                            }
                            catch (SupplierNotFoundException ex)
                            {
                                if (toFi.GetCustomAttribute<SyncRequiredAttribute>() != null)
                                    throw new RequiredFieldException(string.Format("Required property {0} not defined.", toFi.Name));
                                copied(fi, toFi, value, null);
                                setValue(toFi, to, null);
                            }
                        }
                        else
                        {
                            copied(fi, toFi, value, value);
                            setValue(toFi, to, value);
                        }
                    }
                }
            }
            // An Assign(fromType, IDataSettings) method on the target runs last, after every
            // property has been set, so it sees the fully copied object.
            var assignMethodTo = to.GetType().GetMethod("Assign", new Type[] { from.GetTypeNoProxy(), typeof(IDataSettings) });
            if (assignMethodTo != null)
                assignMethodTo.Invoke(to, new object[] { from, dataSettings });


            return to;
        }

        /// <summary>
        /// Convert OBJECT
        /// </summary>
        public object ToSource(bool copyNulls = false, bool dontRemove = false, string[] properties = null)
        {
            // Properties are taken from the target type and resolved on the source by
            // resolvePropertyInfo; any property that cannot be resolved is skipped.
            var toProperties = to
                .GetType()
                .GetProperties()
                .Where(m => m.CanWrite)
                .ToArray();

            var logger = Logger.CreateChildLogger(this.logger, this, "FromSource(" + to.GetType().Name + ")");

            var args = new ConvertArgs
            {
                DataContext = dataContext,
                DataSettings = dataSettings,
                From = from,
                To = to,
            };

            foreach (var toFi in toProperties)
            {
                // Unlike FromSource, ID properties and "Name*" patterns get no special treatment
                // here: only exact names or "*" pass.
                if (properties != null && !properties.Contains(toFi.Name)
                        && !properties.Contains("*"))
                    continue;

                var fromFi = resolvePropertyInfo(toFi, from);

                if (fromFi == null)
                    continue;

                var fiToName = toFi.Name;
                var copyAttribute = fromFi.GetCustomAttribute<CopyAttribute>();

                var cloneAttribute = Attribute.GetCustomAttribute(fromFi, typeof(CloneAttribute)) as CloneAttribute;

                if (cloneAttribute == null)
                    cloneAttribute = Attribute.GetCustomAttribute(fromFi.PropertyType, typeof(CloneAttribute)) as CloneAttribute;

                var sync = fromFi.GetCustomAttribute<SyncAttribute>();
                var direction = toFi.GetCustomAttribute<DirectionAttribute>();

                if (copyAttribute == null)
                    copyAttribute = new CopyAttribute(CopyBehaviour.Copy);

                // Properties marked as flowing only from the supplier are never written back to
                // the source.
                if (direction != null && direction.Direction == SyncDirection.FromSource)
                    continue;

                if (sync == null)
                    sync = new SyncAttribute(SyncBehaviour.OnlyCopy);

                // Primary keys and Never properties are written back only when the Sync attribute
                // forces it.
                if (cloneAttribute != null && (cloneAttribute.Behaviour == CloneBehaviour.PrimaryKey
                    || cloneAttribute.Behaviour == CloneBehaviour.Never)
                    && sync.Behaviour != SyncBehaviour.Force)
                    continue;

                if (sync.Behaviour == SyncBehaviour.Skip)
                    continue;

                var logger1 = Logger.CreateChildLogger(logger, name: fromFi.Name);
                Logger.LogVar(logger1, "Name", fiToName);
                Logger.LogVar(logger1, "Type", fromFi.PropertyType);


                if (cloneAttribute == null)
                    cloneAttribute = new CloneAttribute(CloneBehaviour.Copy);

                Logger.LogVar(logger1, "cloneAttribute.Behaviour", cloneAttribute.Behaviour);

                var toValue = toFi.GetValue(to);

                // Unless copyNulls is set, a null on the target never clears the source value.
                if (!copyNulls && toValue == null)
                    continue;

                var fromValue = fromFi.GetValue(from);

                args.CurrentValue = fromValue;

                // A null target value skips conversion, so with copyNulls it falls through to the
                // plain assignment at the end.
                var newValue = toValue == null ? null
                    : ValueConverterManager.Convert(toValue, fromFi.PropertyType, args, fromFi, toFi);

                if (newValue != null)
                {
                    copied(fromFi, toFi, fromValue, toValue);
                    setValue(fromFi, from, newValue is NullValue ? null : newValue);
                }
                else if (toValue is string)
                {
                    copied(fromFi, toFi, fromValue, toValue);
                    setValue(fromFi, from, toValue);
                }
                else if (toValue is IEnumerable)
                {
                    var toItems = new List<object>();
                    var fromItems = new List<object>();

                    // A null source list gets a fresh instance of the property type, as a null
                    // source object does below.
                    if (fromValue == null)
                    {
                        fromValue = Activator.CreateInstance(fromFi.PropertyType);
                        setValue(fromFi, from, fromValue);
                    }

                    foreach (var v in toValue as IEnumerable)
                    {
                        toItems.Add(v);
                    }

                    foreach (var v in fromValue as IEnumerable)
                    {
                        fromItems.Add(v);
                    }

                    var listItemType = fromValue.GetType().GetGenericArguments().First();

                    // Items are matched by CompareFunc when set, otherwise by GetID compared as
                    // Int64; the callbacks then update matched items, handle source items with no
                    // match in the target, and add target items with no match in the source.
                    SELTARIX.Library.CollectionUpdater.Update(toItems, fromItems, (f, t) => CompareFunc != null ? CompareFunc(f, t) : (Convert.ToInt64(Cloneable.GetID(f)) == Convert.ToInt64(Cloneable.GetID(t))), (f, t) =>
                    {
                        new CopyHelper(t, f, dataSettings, dataContext)
                        {
                            NotAllowedTypes = this.NotAllowedTypes,
                            CopiedFunc = this.CopiedFunc,
                    }.ToSource(copyNulls, dontRemove, properties == null ? null : properties.Where(m => m.StartsWith(toFi.Name + ".")).ToList().ConvertAll(m => m.Replace(toFi.Name + ".", null)).ToArray());

                    }, (t) =>
                    {
                        // With dontRemove, unmatched source items stay untouched whatever the
                        // Remove behaviour is.
                        if (dontRemove)
                            return;
                        var value = copyAttribute.Remove;
                        switch (value)
                        {
                            // The item is flagged deleted before it is removed, so the flag is set
                            // on the object as it leaves the list.
                            case RemoveBehaviour.RemoveAndSetDeleted:
                                Cloneable.SetDeleted(t, true);
                                fromFi.PropertyType.GetMethod("Remove").Invoke(fromValue, new object[] { t });
                                break;

                            case RemoveBehaviour.Remove:
                                fromFi.PropertyType.GetMethod("Remove").Invoke(fromValue, new object[] { t });
                                break;

                            case RemoveBehaviour.SetDeleted:
                                Cloneable.SetDeleted(t, true);
                                break;


                            default:
                                // Any RemoveBehaviour not handled above stops the whole sync with
                                // NotSupportedException.
                                throw new NotSupportedException(copyAttribute.Remove.ToString());
                        }

                    }, (f) =>
                    {
                        var newItem = ValueConverterManager.Convert(f, listItemType, args, fromFi, toFi);

                        if (newItem == null)
                        {
                            newItem = ValueConverterManager.CreateInstance(listItemType, f);
                            var cp = new CopyHelper(newItem,
                                            f,
                                            this.dataSettings,
                                            this.dataContext);
                            cp.NotAllowedTypes = this.NotAllowedTypes;
                            cp.CopiedFunc = this.CopiedFunc;
                            newItem = cp.ToSource(copyNulls, dontRemove, properties == null ? null : properties.Where(m => m.StartsWith(toFi.Name + ".")).ToList().ConvertAll(m => m.Replace(toFi.Name + ".", null)).ToArray());
                        }

                        copied(fromFi, toFi, f, newItem);
                        fromFi.PropertyType.GetMethod("Add").Invoke(fromValue, new object[] { newItem });
                    });
                }
                else if (toValue != null && toValue.GetType().IsClass)
                {
                    // A null source value gets a fresh instance of the property type, which the
                    // nested copy fills and which is then assigned back.
                    var cp = new CopyHelper(fromValue == null ? Activator.CreateInstance(fromFi.PropertyType) : fromValue,
                                    toValue,
                                    dataSettings,
                                    dataContext)
                    {
                        NotAllowedTypes = this.NotAllowedTypes,
                        CopiedFunc = this.CopiedFunc,
                };
                    var x = cp.ToSource(copyNulls, dontRemove, properties == null ? null : properties.Where(m => m.StartsWith(toFi.Name + ".")).ToList().ConvertAll(m => m.Replace(toFi.Name + ".", null)).ToArray());
                    setValue(fromFi, from, x);
                }
                else
                {
                    setValue(fromFi, from, toValue);
                }
            }

            // Returns the source object, now updated in place.
            return from;
        }
    }
}
