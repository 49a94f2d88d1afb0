/*
 * Gives entity-like objects reflection-based cloning, key lookup and comparison. Each Clone
 * variant first checks for [Cloneable] on the unproxied type. It then creates a fresh instance of
 * that type and passes the copy to AssignTo, which hands the property work to AssignHelper;
 * Clone(CloneOptions) and CloneEx also stamp ClonedFromID afterwards. The static helpers find the
 * primary key, External_Key, External_DM_ID and Deleted properties by name on the unproxied type,
 * so a proxy and a plain instance resolve the same members. CompareWith requires [Compareable] and
 * hands the work to CompareHelper.
 */
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Interfaces;
using System;
using System.Linq;
using System.Reflection;
using SELTARIX.Library;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Classes
{
    public class Cloneable:ICloneable,IAssignable,ICloneableEx
    {



        /// <summary>
        /// Copies through AssignTo with default settings only. Unlike Clone(CloneOptions) and
        /// CloneEx, it leaves ClonedFromID untouched.
        /// </summary>
        public virtual object Clone()
        {
            Type type=this.GetTypeNoProxy();
            
            // inherit is false, so the attribute must be declared on the resolved type itself. A
            // base class marked [Cloneable] does not make a derived type cloneable.
            CloneableAttribute[] attribs = (CloneableAttribute[])type.GetCustomAttributes(typeof(CloneableAttribute), false);
            if (attribs.Count() == 0) throw new Exception("Object not cloneable:" + type.Name);

            // Instantiates the unproxied type, so cloning a proxy yields a plain instance of its
            // entity type. Activator needs a public parameterless constructor, or this call
            // throws.
            object newObject = System.Activator.CreateInstance(type);
            
            AssignTo(newObject);
            return newObject;
        }

        /// <summary>
        /// Runs the same steps as CloneEx with no data settings, logger or listener and with
        /// AssignBehaviour.Set, passing options through to AssignHelper.
        /// </summary>
        public object Clone(CloneOptions  options)
        {
            Type type = this.GetTypeNoProxy();

            CloneableAttribute[] attribs = (CloneableAttribute[])type.GetCustomAttributes(typeof(CloneableAttribute), false);
            if (attribs.Count() == 0) throw new Exception("Object not cloneable:" + type.Name);

            //create new object
            object newObject = System.Activator.CreateInstance(type);
           
            //clone all array properties
            AssignTo(newObject, null,null, null, AssignBehaviour.Set, null, options);
            
            //set clone from id
            setClonedFromID(newObject, this);
            
            //return new object
            return newObject;
        }
        #region AssignHelper
        /// <summary>
        /// Entity Framework generates runtime subclasses in the System.Data.Entity.DynamicProxies
        /// namespace. Returning their base type lets the name-based lookups below search for, e.g.,
        /// OrderID instead of a name built from the generated proxy class.
        /// </summary>
        protected static Type getTypeNoProxy(object o)
        {
            Type type = o.GetType();
            if (type.Namespace == "System.Data.Entity.DynamicProxies")
            {
                return type.BaseType;
            }
            return type;
        }

        #endregion

        #region Cloneable
        public static object GetID(object fromObject)
        {
            return getID(fromObject);
        }
        public static void SetID(object fromObject,object value)
        {
            setID(fromObject, value);
        }
        /// <summary>
        /// Returns null rather than throwing when the type has no public External_Key property.
        /// GetExternal_Key2 behaves the same way for External_Key2.
        /// </summary>
        public static object GetExternal_Key(object fromObject)
        {

            PropertyInfo fromPI = getTypeNoProxy(fromObject).GetProperty("External_Key");
            return fromPI == null ? null : fromPI.GetValue(fromObject, null);
        }
        public static object GetExternal_Key2(object fromObject)
        {

            PropertyInfo fromPI = getTypeNoProxy(fromObject).GetProperty("External_Key2");
            return fromPI == null ? null : fromPI.GetValue(fromObject, null);
        }
        /// <summary>
        /// Tries these lookups in order, and the first hit wins: &lt;TypeName&gt;ID,
        /// &lt;BaseTypeName&gt;ID, ID, a further base-type lookup, and finally the first property
        /// GetProperties yields whose name ends in ID. For a class Order deriving from Entity,
        /// OrderID is read if present, otherwise EntityID, otherwise ID.
        /// </summary>
        protected static object getID(object fromObject)
        {
            Type type = getTypeNoProxy(fromObject);

            PropertyInfo fromPI = type.GetProperty(type.Name + "ID");

            if (fromPI != null)
                return fromPI.GetValue(fromObject, null);
            else
            {
                fromPI = type.BaseType!=null ? type.BaseType.GetProperty(type.BaseType.Name + "ID") : null;
  
                if (fromPI != null)
                    return fromPI.GetValue(fromObject, null);
                else
                {
                    fromPI = type.GetProperty("ID");
                    if (fromPI != null)
                        return fromPI.GetValue(fromObject, null);
                    else
                    {
                        fromPI = type.BaseType.BaseType!=null ? type.BaseType.GetProperty(type.BaseType.BaseType.Name + "ID") : null;
                        if (fromPI != null)
                            return fromPI.GetValue(fromObject, null);
                        else
                        {
                            // Skipping names that contain an underscore keeps keys such as
                            // External_DM_ID from being taken as the primary key. With no
                            // candidate the loop body never runs and the method throws.
                            foreach (PropertyInfo PI in type.GetProperties().Where((m) => { return (!(m.Name.Contains("_"))) && (m.Name.EndsWith("ID")); }))
                            {
                                return PI.GetValue(fromObject, null);
                            }
                            throw new Exception("Primary Key not found");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same search order as getID but returns the PropertyInfo itself, so a caller can
        /// read or write the key on many instances without repeating the lookup. type is used as
        /// given, with no proxy unwrapping.
        /// </summary>
        public static PropertyInfo GetIDProperty(Type type)
        {
            PropertyInfo pi = type.GetProperty(type.Name + "ID");

            if (pi != null)
                return pi;
            else
            {
                pi = type.BaseType != null ? type.BaseType.GetProperty(type.BaseType.Name + "ID") : null;

                if (pi != null)
                    return pi;
                else
                {
                    pi = type.GetProperty("ID");
                    if (pi != null)
                        return pi;
                    else
                    {
                        pi = type.BaseType.BaseType != null ? type.BaseType.GetProperty(type.BaseType.BaseType.Name + "ID") : null;
                        if (pi != null)
                            return pi;
                        else
                        {
                            foreach (PropertyInfo PI in type.GetProperties().Where((m) => { return (!(m.Name.Contains("_"))) && (m.Name.EndsWith("ID")); }))
                            {
                                return PI;
                            }
                            throw new Exception("Primary Key Property not found");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes through the same search order as getID, so GetID and SetID hit the same property.
        /// PropertyInfo.SetValue gets value unconverted, so value must already match the key's
        /// type.
        /// </summary>
        protected static void setID(object fromObject, object value)
        {
            Type type = getTypeNoProxy(fromObject);

            PropertyInfo fromPI = type.GetProperty(type.Name + "ID");

            if (fromPI != null)
            { fromPI.SetValue(fromObject, value); return; }
            else
            {
                fromPI = type.BaseType != null ? type.BaseType.GetProperty(type.BaseType.Name + "ID") : null;

                if (fromPI != null)
                { fromPI.SetValue(fromObject, value); return; }
                else
                {
                    fromPI = type.GetProperty("ID");
                    if (fromPI != null)
                    { fromPI.SetValue(fromObject, value); return; }

                    else
                    {
                        fromPI = type.BaseType.BaseType != null ? type.BaseType.GetProperty(type.BaseType.BaseType.Name + "ID") : null;
                        if (fromPI != null)
                        { fromPI.SetValue(fromObject, value); return; }
                        else
                        {
                            foreach (PropertyInfo PI in type.GetProperties().Where((m) => { return (!(m.Name.Contains("_"))) && (m.Name.EndsWith("ID")); }))
                            {
                                PI.SetValue(fromObject, value); return;
                            }
                            throw new Exception("Primary Key not found");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike GetExternal_Key, a missing property throws here. The sync code compares this
        /// value with a source key to decide whether a target object mirrors that source.
        /// </summary>
        public static object GetExternal_DM_ID(object fromObject)
        {
            Type type = getTypeNoProxy(fromObject);

            PropertyInfo fromPI = type.GetProperty("External_DM_ID");

            if (fromPI != null)
                return fromPI.GetValue(fromObject, null);
            else throw new Exception("External_DM_ID not found");

        }

        /// <summary>
        /// Convert.ToBoolean turns a null property value into false. With exception set to false, a
        /// type without Deleted also reads as false.
        /// </summary>
        public static  bool GetDeleted(object fromObject, bool exception = true)
        {
            Type type = getTypeNoProxy(fromObject);

            PropertyInfo fromPI = type.GetProperty("Deleted");

            if (fromPI != null)
                return Convert.ToBoolean(fromPI.GetValue(fromObject, null));
            else
            {
                if (exception) throw new Exception("Deleted not found");
                else return false;
            }
        }

        public static void SetDeleted(object fromObject, bool deleted)
        {
            Type type = getTypeNoProxy(fromObject);

            PropertyInfo fromPI = type.GetProperty("Deleted");

            if (fromPI != null)
                fromPI.SetValue(fromObject, deleted);
            else throw new Exception("Deleted not found");
        }

        /// <summary>
        /// Reads the runtime type with no proxy unwrapping and unboxes to long?, so the property
        /// must hold a long for the cast to succeed.
        /// </summary>
        protected static long? getClonedFromID(object o)
        {
            var fromPI = o.GetType().GetProperty("ClonedFromID");
            if (fromPI == null) return null;
            return (long?)fromPI.GetValue(o);
        }

        /// <summary>
        /// Does nothing on types without ClonedFromID; only then is the source's key read (and
        /// widened to long).
        /// </summary>
        protected static void setClonedFromID(object o, object source)
        {
            var fromPI = o.GetType().GetProperty("ClonedFromID");
            if (fromPI == null) return;
            // A source that is itself a clone passes on its own ClonedFromID, so a chain of clones
            // keeps pointing at the first object. Cloning B with ClonedFromID 7 gives 7, while
            // cloning A with ClonedFromID null and key 42 gives 42.
            var id = getClonedFromID(source) ?? getID(source);
            fromPI.SetValue(o, id == null ? null : (long?)Convert.ToInt64(id));
        }

        /// <summary>
        /// The child logger named CloneEx is what AssignHelper receives, so its entries nest under
        /// this call. The attribute check and instantiation match Clone().
        /// </summary>
        public virtual object CloneEx(IDataSettings dataSettings, ILogger logger = null, AssignBehaviour behaviour = AssignBehaviour.Set, ICloneListener listener = null, CloneOptions options=null)
        {
            var newLogger = Logger.CreateChildLogger(logger, this, "CloneEx");
            Type type = this.GetTypeNoProxy();
            CloneableAttribute[] attribs = (CloneableAttribute[])type.GetCustomAttributes(typeof(CloneableAttribute), false);
            if (attribs.Count() == 0) throw new Exception("Object not cloneable:" + type.Name);

            object newObject = System.Activator.CreateInstance(type);

            AssignTo(newObject, null, dataSettings, newLogger, behaviour, listener, options);
            setClonedFromID(newObject, this);
            return newObject;

        }
        /// <summary>
        /// Every Clone variant above ends here, so an override changes all of them. Builds one
        /// AssignHelper for this source and newObject and runs it with validMask.
        /// </summary>
        public virtual void AssignTo(object newObject, long? validMask = null, IDataSettings dataSettings = null, ILogger logger = null, AssignBehaviour behaviour = AssignBehaviour.Set, ICloneListener listener = null, CloneOptions options = null)
        {
            AssignHelper assignHelper = new AssignHelper(this, newObject, dataSettings, logger, behaviour, listener, options);
            assignHelper.AssignTo(newObject, validMask);
        }

        #endregion

        /// <summary>
        /// Discards the difference text and returns only the CompareHelper result.
        /// </summary>
        public int CompareWith(object otherObject)
        {
            string differences;
            return CompareWith(otherObject, out differences);
        }


        /// <summary>
        /// Requires [Compareable] declared on the type itself (a proxy's base type). All differences are joined
        /// into one string.
        /// </summary>
        public int CompareWith(object otherObject, out string differences)
        {
            differences = null;
            Type type = this.GetTypeNoProxy();
            CompareableAttribute[] attribs = (CompareableAttribute[])type.GetCustomAttributes(typeof(CompareableAttribute), false);
            if (attribs.Count() == 0) throw new Exception("Object not compareable:" + type.Name);

            //compare
            var compareHelper = new CompareHelper(this, otherObject);
            int diff = compareHelper.CompareWith();
            differences = compareHelper.Differences.ListStringCombine<string>((m) => { return m; });
            return diff;
        }

        public bool HasProperty(string name)
        {
            return GetType().GetProperty(name) !=null;
        }

        /// <summary>
        /// There is no existence check: an unknown name makes GetProperty return null and the
        /// GetValue call fail. The cast throws if the value is not a T, so use GetPropertyOrDefault
        /// when the property may be absent.
        /// </summary>
        public T GetProperty<T>(string name)
        {
            return (T)GetType().GetProperty(name).GetValue(this);
        }

        public T GetPropertyOrDefault<T>(string name, T defaultValue = default(T))
        {
            if (!HasProperty(name)) return defaultValue;
            return GetProperty<T>(name);
        }
    }
}
