/*
 * Copies values from a source object into an existing target object, one property at a time.
 * Execute() walks the target's writable properties, lets resolvePropertyInfo pick the matching
 * source property, and sends each pair through executeProperty. executeProperty tries
 * ValueConverterManager first and otherwise copies strings and plain values, reconciles
 * collections item by item, and handles object references through the NeedForeignKey and
 * UpdateForeignKey events by comparing the source key with the target's External_DM_ID.
 * Execute(name, value) and Get feed a single value through the same path by wrapping it in
 * MyPropertyInfo. SyncHelper<T> turns a lambda into the dotted name that Execute expects.
 */
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SELTARIX.Library;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Classes
{
    public class SyncHelper : Helper
    {

        #region MyPropertyInfo
        /// <summary>
        /// A PropertyInfo that holds its own value instead of reading an object: GetValue ignores
        /// obj and returns the stored value, and SetValue replaces it. This lets executeProperty
        /// read a plain value as a source property, or write into a slot that Get then reads back.
        /// It reports no attributes, so attribute lookups on it find nothing.
        /// </summary>
        public class MyPropertyInfo : PropertyInfo
        {

            public MyPropertyInfo(string name, Type propertyType, object value)
            {
                this.propertyType = propertyType;
                this.name = name;
                this.value = value;
            }

            protected Type propertyType;
            protected string name;
            protected object value;

            public override PropertyAttributes Attributes => PropertyAttributes.None;

            public override Type DeclaringType => null;

            public override MemberTypes MemberType => MemberTypes.All;

            public override string Name => name;

            public override Type ReflectedType => null;

            public override object[] GetCustomAttributes(bool inherit)
            {
                return new object[] { };
            }

            public override object[] GetCustomAttributes(Type attributeType, bool inherit)
            {
                return new object[] { };
            }

            public override bool IsDefined(Type attributeType, bool inherit)
            {
                return false;
            }

            public override MethodInfo[] GetAccessors(bool nonPublic)
            {
                return new MethodInfo[] { };
            }

            public override MethodInfo GetGetMethod(bool nonPublic)
            {
                return null;
            }

            public override ParameterInfo[] GetIndexParameters()
            {
                return new ParameterInfo[] { };
            }

            public override MethodInfo GetSetMethod(bool nonPublic)
            {
                return null;
            }

            public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, System.Globalization.CultureInfo culture)
            {
                return value;
            }

            public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, System.Globalization.CultureInfo culture)
            {

                this.value = value;
            }

            public override bool CanRead => true;

            public override bool CanWrite => true;

            public override Type PropertyType => propertyType;

            public object Value => value;
        }
        #endregion

        #region SetValue
        protected void setValue(PropertyInfo fi, object instance, object value)
        {

            // When a null arrives for a property whose type implements INullable and the target
            // already holds an object, that object gets SetNull and stays in place instead of
            // being replaced. This path does not count toward setValueCounter. The interface is
            // matched by its full name string.
            if (value == null && fi.PropertyType.GetInterface("TELSALIA.Clone.Interfaces.INullable") != null && fi.GetValue(instance) != null)
            {
                (fi.GetValue(instance) as TELSALIA.Clone.Interfaces.INullable).SetNull();
            }
            else
            {
                fi.SetValue(instance, value);
                setValueCounter++;
            }

        }
        #endregion

        #region UpdateForeignKey, NeedForeignKey
        public event NeedForeignKeyHandler NeedForeignKey;
        public event UpdateForeignKeyHandler UpdateForeignKey;
        public event IgnoreForeignKeyHandler IgnoreForeignKey;

        /// <summary>
        /// The handler gets to by ref. Whatever it stores there is what the callers then write to
        /// the target property or add to its list.
        /// </summary>
        protected void onNeedForeignKey(object from, ref object to, CloneBehaviour beavhiour, Type fromType, Type toType)
        {
            NeedForeignKey(this, from, ref to, beavhiour, fromType, toType);
        }

        protected void onUpdateForeignKey(object from, object to, CloneBehaviour beavhiour, Type fromType, Type toType)
        {

            UpdateForeignKey(this, from, to, beavhiour, fromType, toType);
        }
        #endregion

        /// <summary>
        /// Converters is copied into every ConvertArgs as an array of converter types. Nested
        /// helpers created by Execute(name, value) share the same list instances.
        /// </summary>
        public List<Type> NotAllowedTypes = new List<Type>();
        public List<Type> Converters = new List<Type>();
        
        #region Execute
        /// <summary>
        /// Writes one target property from one source property, always into the field to rather
        /// than args.To. The branches are tried in order: converter result, string, enumerable,
        /// class, then any other value. A null source value goes straight to setValue.
        /// </summary>
        private void executeProperty(ConvertArgs args, PropertyInfo toFi, CloneAttribute cloneAttribute, object fromInstance, PropertyInfo fromFi)
        {
            //Get fromValue and toValue
            object fromValue = fromFi.GetValue(fromInstance);
            object toValue = toFi.GetValue(to);
            Type toType = toFi.PropertyType;

            if (fromValue != null)
            {
                // args is reused across properties, so CurrentValue must be refreshed here or
                // converters would still see the previous property's target value.
                args.CurrentValue = toValue;

                //Convert typs to typs
                object o = ValueConverterManager.Convert(fromValue, toType, args, new PropertyInfo[] { fromFi, toFi });
                if (o != null)
                {
                    setValue(toFi, to, o);
                    //done
                }
                else
                  if (fromValue is string)
                {
                    // Strings are checked before the IEnumerable branch because a string is itself
                    // enumerable and would otherwise be handled as a sequence of characters.
                    setValue(toFi, to, fromValue);
                    //done
                }
                else
                  if ((fromValue is System.Collections.IEnumerable))
                {
                    //convert fromObject list
                    List<object> fromList = new List<object>();
                    // Both sides are copied into plain object lists for CollectionUpdater. The
                    // real collections change only through the Remove and Add callbacks below.
                    foreach (var item in (fromValue as System.Collections.IEnumerable))
                    {
                        fromList.Add(item);
                    }

                    //convert toObject list
                    List<object> toList = new List<object>();
                    foreach (var item in (toValue as System.Collections.IEnumerable))
                    {
                        toList.Add(item);
                    }

                    // The item types come from the first generic argument of each declared
                    // property type, so both sides must be generic collections such as List<T>.
                    // The handlers receive them to know which entity types to map.
                    Type fromListItemType = fromFi.PropertyType.GetGenericArguments().First();
                    Type toListItemType = toFi.PropertyType.GetGenericArguments().First();

                    //update target list
                    CollectionUpdater.Update<object, object>(fromList, toList, (f, t) =>
                    {
                        
                        if (Convert.ToInt64(Cloneable.GetID(f)) == 0) throw new Exception("ID == 0!?"); //primary key = 0 ??????? kann pasieren wenn auf abhängige Klasse koppieren in Clonekonstruktor nichts gesetzt wird. Einfach den Konstruktor mit PK 0 leer lassen, steht nichts drin kann auch nichts gesetzt werden
                        // A source item matches a target item when its key equals the target's
                        // External_DM_ID as long. For example, source key 15 matches the target
                        // item with External_DM_ID 15, and that pair goes to UpdateForeignKey.
                        return Convert.ToInt64(Cloneable.GetID(f)) == Convert.ToInt64(Cloneable.GetExternal_DM_ID(t));
                    }
                    , (f, t) =>
                    {
                        onUpdateForeignKey(f, t, cloneAttribute.Behaviour, fromListItemType, toListItemType);
                    }
                    , (t) =>
                    {
                        // Target items with no source match are removed through the collection
                        // type's public Remove method, found by reflection.
                        toFi.PropertyType.GetMethod("Remove").Invoke(toValue, new object[] { t });
                    }
                    , (f) =>
                    {
                        try
                        {
                            object t = null;
                            // A source item with no match gets a new target object from the
                            // NeedForeignKey handler, which is then added through Add. A
                            // RequiredFieldException skips the item and reports it through
                            // IgnoreForeignKey if anyone subscribed. A SupplierNotFoundException
                            // skips it silently.
                            onNeedForeignKey(f, ref t, cloneAttribute.Behaviour, fromListItemType, toListItemType);
                            toFi.PropertyType.GetMethod("Add").Invoke(toValue, new object[] { t });
                        }
                        catch (Exceptions.RequiredFieldException)
                        {
                            if(IgnoreForeignKey!=null) IgnoreForeignKey(this, f, fromListItemType);
                        }
                        catch (Exceptions.SupplierNotFoundException)
                        {
                        }

                    }
                    );

                }
                else 
                if (fromValue.GetType().IsClass)
                {
                    //convert fromObject class
                    try
                    {

                        if (toValue == null)
                        {
                            if (fromValue != null)
                            {
                                // With no existing target object, the handler supplies one, which
                                // is then stored on the target property.
                                onNeedForeignKey(fromValue, ref toValue, cloneAttribute.Behaviour, fromFi.PropertyType, toFi.PropertyType);
                                setValue(toFi, to, toValue);
                            }
                            else
                            {
                                setValue(toFi, to, fromValue);

                            }
                        }
                        else
                           if (fromValue == null)
                        {
                            setValue(toFi, to, fromValue);
                        }
                        else
                            if ((Convert.ToInt64(Cloneable.GetID(fromValue)) == Convert.ToInt64(Cloneable.GetExternal_DM_ID(toValue))))
                        {
                            //Primary keys stimmen überein : update
                            onUpdateForeignKey(fromValue, toValue, cloneAttribute.Behaviour, fromFi.PropertyType, toFi.PropertyType);
                        }
                        else
                        {
                            //Primary keys stimmen nicht überein : neu
                            onNeedForeignKey(fromValue, ref toValue, cloneAttribute.Behaviour, fromFi.PropertyType, toFi.PropertyType);
                            setValue(toFi, to, toValue);
                        }
                    }
                    catch (Exceptions.SupplierNotFoundException)
                    {
                        // A missing supplier is fatal only for targets marked [SyncRequired];
                        // otherwise the reference is cleared to null.
                        SyncRequiredAttribute ra = toFi.GetCustomAttribute<SyncRequiredAttribute>();
                        if (ra != null) throw new Exceptions.RequiredFieldException(string.Format("Required property {0} not defined.", toFi.Name));
                        else
                        {
                            setValue(toFi, to, null);
                        }
                    }

                }
                else
                {
                    // Non-class values the converters left alone, such as int, decimal or
                    // DateTime, are assigned directly.
                    setValue(toFi, to, fromValue);
                }
            }
            else
            {
                // A null source value clears the target, or resets an INullable target in place,
                // through setValue.
                setValue(toFi, to, fromValue);
            }
        }
        public SyncHelper(object from, object to, IDataSettings dataSettings = null, IDataContext dataContext = null, ILogger logger = null) : base(from, to, dataSettings,logger)
        {
            this.dataContext = dataContext;
        }

        protected IDataContext dataContext;

        public object Execute()
        {
            //Sync all Properties
            PropertyInfo[] toProperties = to.GetType().GetProperties().Where((m) => { return m.CanWrite; }).ToArray();

            var newLogger=Logger.CreateChildLogger(logger, this, "FromSource(" + to.GetType().Name + ")");
            // One ConvertArgs serves every property in this pass; only CurrentValue changes per
            // property.
            ConvertArgs args = new ConvertArgs() { DataContext = dataContext, DataSettings = dataSettings, Converters = Converters.ToArray(), From = from, To = to };

            foreach (PropertyInfo toFi in toProperties)
            {
                string toName = toFi.Name;
                CloneAttribute cloneAttribute = toFi.GetCustomAttribute<CloneAttribute>();
                SyncAttribute syncAttribute = toFi.GetCustomAttribute<SyncAttribute>();

                // A property without attributes gets Copy, so it passes the behaviour test below.
                if (cloneAttribute == null)
                    cloneAttribute = new CloneAttribute(CloneBehaviour.Copy, false);

                if (syncAttribute == null)
                    syncAttribute = new SyncAttribute();

                // PrimaryKey and Never clone behaviours are skipped unless sync is Force, so a
                // property whose CloneAttribute says PrimaryKey keeps the target's own key. Even
                // Force cannot override SyncBehaviour.Never or a name starting with an underscore.
                if ((cloneAttribute.Behaviour != CloneBehaviour.PrimaryKey && cloneAttribute.Behaviour != CloneBehaviour.Never)|| syncAttribute.Behaviour == SyncBehaviour.Force)
                {
                    if ((syncAttribute.Behaviour != SyncBehaviour.Never) &&  (!toName.StartsWith("_")))
                    {
                        //Look for member in other side
                        // aktueller Stand <MasterPrpertyName>.<ChildPropertyName>

                        object fromInstance = from;
                        // resolvePropertyInfo gets fromInstance by ref and may replace it with the
                        // object that holds the returned property. That is why that instance, not
                        // from, goes to executeProperty. A null result skips the property.
                        PropertyInfo fromFi = resolvePropertyInfo(toFi, ref fromInstance, syncAttribute.Optional);
                        if (fromFi != null)
                        {
                            var propertyLogger = Logger.CreateChildLogger(newLogger, null, fromFi.Name);
                            Logger.LogVar(propertyLogger, "Name", fromFi.Name);
                            Logger.LogVar(propertyLogger, "Type", fromFi.PropertyType);
                            Logger.LogVar(propertyLogger, "cloneAttribute.Behaviour", cloneAttribute.Behaviour);
                            executeProperty(args, toFi, cloneAttribute, fromInstance, fromFi); 
                        }
                    }
                }

            }
            return to;
        }

        public object Execute(string name, object value)
        {
            // A dotted path (as SyncHelper<T>.Execute builds it) sets the rest of the path on the
            // object its first member holds, with the same handlers.
            string path = null;
            if (name.Contains("."))
            {
                path = name.Substring(name.IndexOf('.') + 1);
                name = name.Substring(0, name.IndexOf('.'));
            }
            // Only the first path segment is looked up here, on the runtime type. For
            // "Address.City", Address is resolved on to, and "City" goes to a helper whose target
            // is the current Address value.
            PropertyInfo toFi = to.GetType().GetProperty(name);
            if(toFi==null)
                throw new Exception(string.Format("Property '{0}' not found on '{1}'", name, to.GetTypeNoProxy().Namespace + "." + to.GetTypeNoProxy().Name));
            
            if (path != null)
            {
                var inner = new SyncHelper(from, toFi.GetValue(to), dataSettings, dataContext, logger) { Converters = Converters, NotAllowedTypes = NotAllowedTypes };
                inner.NeedForeignKey = NeedForeignKey;
                inner.UpdateForeignKey = UpdateForeignKey;
                inner.IgnoreForeignKey = IgnoreForeignKey;
                inner.Execute(path, value);
                return to;
            }

            if (value == null)
            { 
                // A null value skips conversion and attribute handling and goes straight to
                // setValue, which may reset an INullable target instead.
                setValue(toFi, to, value);
            }
            else
            {
                ConvertArgs args = new ConvertArgs() { DataContext = dataContext, DataSettings = dataSettings, Converters = Converters.ToArray(), From = from, To = to };

                CloneAttribute cloneAttribute = toFi.GetCustomAttribute<CloneAttribute>();
                SyncAttribute syncAttribute = toFi.GetCustomAttribute<SyncAttribute>();

                if (cloneAttribute == null)
                    cloneAttribute = new CloneAttribute(CloneBehaviour.Copy, false);

                if (syncAttribute == null)
                    syncAttribute = new SyncAttribute();

                // The value is wrapped as a source property typed by its runtime type.
                // MyPropertyInfo.GetValue ignores the instance, so passing from only fills the
                // parameter.
                MyPropertyInfo fromFi = new MyPropertyInfo(name, value.GetType(), value);

                executeProperty(args, toFi, cloneAttribute, from, fromFi);
            }
            return to;
        }

        /// <summary>
        /// Converts value to toType by running it through executeProperty into an empty
        /// MyPropertyInfo target, then returns what was written there. That target reads as null,
        /// so a class-typed value with no converter goes to NeedForeignKey for a new object. value
        /// must not be null, because its runtime type is read.
        /// </summary>
        public object Get(object value, Type toType)
        {
            MyPropertyInfo fromFi = new MyPropertyInfo("bla", toType, null);
            ConvertArgs args = new ConvertArgs() { DataContext = dataContext, DataSettings = dataSettings, Converters = Converters.ToArray(), From = from, To = to };

            CloneAttribute cloneAttribute = new CloneAttribute(CloneBehaviour.Copy, false);
            
            SyncAttribute syncAttribute = new SyncAttribute();

            MyPropertyInfo valueFi = new MyPropertyInfo("bla2", value.GetType(), value);

            executeProperty(args, fromFi, cloneAttribute, from, valueFi);
            return fromFi.Value;
        }
        #endregion
    }

    public class SyncHelper<T> : SyncHelper where T:class
    {
        public SyncHelper(object from, object to, IDataSettings dataSettings = null, IDataContext dataContext = null, ILogger logger = null) : base(from, to, dataSettings, dataContext,logger)
        {
        }
        /// <summary>
        /// Builds the dotted path from the innermost member outward. For x =&gt; x.Address.City the
        /// loop yields City, then Address.City, and stops at the parameter x, which is not a member
        /// expression. A body that is not a property access, such as a method call, throws
        /// ArgumentException.
        /// </summary>
        public object Execute<U>(System.Linq.Expressions.Expression<Func<T, U>> expression, object value)
        {
            var me = expression.Body as System.Linq.Expressions.MemberExpression;
            if (me == null || !(me.Member is PropertyInfo))
            {
                throw new ArgumentException("Expression is not a Property", "expression");
            }
            PropertyInfo pi = me.Member as PropertyInfo;

            string propertyName = "";
            for (var exp = me; exp != null; exp = exp.Expression as System.Linq.Expressions.MemberExpression)
            {
                if (!string.IsNullOrEmpty(propertyName)) propertyName = "." + propertyName;
                propertyName = exp.Member.Name + propertyName;
            }

            return Execute(propertyName, value);
        }
        public U Get<U>(object value)
        {
            // The cast throws if the converted result is not a U.
            return (U)Get(value, typeof(U));

        }

    }
}
