/*
 * Shared base for the assign and compare helpers: keeps the source, target, settings and logger,
 * and reads property values across types. resolvePropertyInfo maps a PropertyInfo taken from one
 * type onto the runtime type of another instance, by the same name or through NameAlias
 * attributes, and caches the answer per helper under the instance type's full name plus the
 * property name; getValue builds on it. Both overloads share that cache, so whichever resolves a
 * key first decides what the other later returns.
 */
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Classes
{
	public class Helper
    {
        /// <summary>
        /// Static, so one count runs across all helpers; it is not reset here.
        /// </summary>
        public static int setValueCounter = 0;

        protected object from;
        protected object to;
        protected IDataSettings dataSettings;
        protected ILogger logger;

        protected virtual bool isDeleted(object obj)
		{
			return Cloneable.GetDeleted(obj, true);
        }

		/// <summary>
		/// Empty hook; subclasses may override it.
		/// </summary>
		protected virtual void checkOwner(object obj, IDataSettings dataSettings, ILogger logger = null)
		{
		}

		/// <summary>
		/// Resolver that can follow an alias path. Aliases whose CanHandle accepts the source
		/// object are tried; their names form a path, each looked up on the value of the previous
		/// step, and instance is moved along it by ref. For names Address then Street on a Person,
		/// instance becomes the person's Address and its Street property is returned. A missing
		/// name throws, or with optional caches and returns null. Without a usable alias the same
		/// name is looked up on instance's type.
		/// </summary>
		protected PropertyInfo resolvePropertyInfo(PropertyInfo fi, ref object instance, bool optional)
		{
			string key = instance.GetType()?.ToString() + "." + fi.Name;
            if (!propertyInfoCache.ContainsKey(key))
            {
                // A property declared on the runtime type itself is used unchanged; an inherited
                // one has another DeclaringType and is looked up below.
                if (fi.DeclaringType == instance.GetType())
                {
                    propertyInfoCache.Add(key, fi);
				}
                else
                {
                    PropertyInfo result = null;
                    object start = instance;

					foreach (var nameAlias in fi.GetCustomAttributes<NameAliasAttribute>().Where(m => m.CanHandle(from)))
					{
						foreach (var name in nameAlias.Names)
						{
							// Before the next name is looked up, instance moves to the value of
							// the property just found; result is not reset between aliases, so a
							// second alias continues the same path.
							if (result != null)
							    instance = result.GetValue(instance);

							result = instance.GetType().GetProperty(name);
							
							if (result == null)
							{
								if (optional)
								{
                                    // A cached null is returned on later calls with no new lookup
                                    // and no exception.
                                    propertyInfoCache.Add(key, null);
                                    return null;
								}
								else
                                throw new Exception(string.Format("Property '{0}' not found on '{1}'", name, instance.GetTypeNoProxy()?.Namespace + "." + instance.GetTypeNoProxy()?.Name));
							}
						}
					}

					if (result == null)
					{
						result = instance.GetType().GetProperty(fi.Name);

						if (result == null)
						{
							if (optional)
							{
                                propertyInfoCache.Add(key, null);
                                return null;
							}
							else
                            throw new Exception(string.Format("Property '{0}' not found on '{1}'", fi.Name, instance.GetTypeNoProxy()?.Namespace + "." + instance.GetTypeNoProxy()?.Name));
						}
                    }

					// A result found along an alias chain moved instance; it is not cached, so the
					// chain is walked again on the next call.
					if (instance != start)
						return result;
					propertyInfoCache.Add(key, result);
				}
            }

			return propertyInfoCache[key];

		}

		/// <summary>
		/// Same-name lookup comes first here; aliases are used only when it fails, with no
		/// CanHandle check, and only one alias name can resolve, as a second name after a found one
		/// throws. If nothing is found null is cached and returned, so callers such as getValue
		/// need the property to exist.
		/// </summary>
		protected PropertyInfo resolvePropertyInfo(PropertyInfo fi, object instance)
        {
			string key = instance.GetType()?.ToString() + "." + fi.Name;			

			//----------------------------------------------
			if (!propertyInfoCache.ContainsKey(key))
            {
                if (fi.DeclaringType == instance.GetType())
                {
                    propertyInfoCache.Add(key, fi);
				}
                else
                {
                    PropertyInfo result = instance.GetType().GetProperty(fi.Name);
                    if (result == null)
                    {
                        object valueobject = instance;
                        var Attributes = fi.GetCustomAttributes<NameAliasAttribute>();
                        foreach (var Attr in Attributes)
                        {
                            var names = Attr.Names;
                            foreach (var name in names)
                            {
                                if (result != null)
                                    throw new Exception("Nested NameAliases not allowed.");

                                result = valueobject.GetType().GetProperty(name);
                                if (result == null)
                                    throw new Exception(string.Format("Property '{0}' not found on '{1}'", name, valueobject.GetTypeNoProxy()?.Namespace + "." + valueobject.GetTypeNoProxy()?.Name));
                            }
                        }
                    }
                    propertyInfoCache.Add(key, result);
				}
            }

			//----------------------------------------------
			return propertyInfoCache[key];
		}

		/// <summary>
		/// Reads the property matching fi from instance's own type; instance must not be null.
		/// </summary>
		protected object getValue(PropertyInfo fi, object instance)
        {
            return resolvePropertyInfo(fi, instance).GetValue(instance);
		}

		/// <summary>
		/// Reads a property named Guid from the proxy-stripped type and throws when the type has
		/// none.
		/// </summary>
		protected Guid getGuid(object fromObject)
        {
            Type type = fromObject.GetTypeNoProxy();
            PropertyInfo guid = type.GetProperty("Guid");

            if (guid != null)
                return (Guid)guid.GetValue(fromObject, null);
            else
				throw new Exception("Guid not found");
        }

		/// <summary>
		/// Used for difference texts: the Description attribute's text when present, else the
		/// property name.
		/// </summary>
		protected string getDescription(PropertyInfo fi)
		{
			var descriptionAttr = fi.GetCustomAttribute<DescriptionAttribute>();
			if (descriptionAttr != null)
				return descriptionAttr.Description;

			return fi.Name;
		}



		/// <summary>
		/// Per helper instance, so each new helper resolves properties again; keys look like
		/// Namespace.Person.Name.
		/// </summary>
		protected Dictionary<string, PropertyInfo> propertyInfoCache = new Dictionary<string, PropertyInfo>();
        public Helper(object from, object to, IDataSettings dataSettings = null, ILogger logger = null)
        {
            this.from = from;
            this.to = to;
            this.dataSettings = dataSettings;
            this.logger = logger;
        }
    }
}
