/*
 * Copies the writable properties of a source object onto a target object by reflection, as each
 * property's CloneAttribute directs. AssignTo walks the target type's properties, reads each value
 * from the source through Helper.getValue, and picks a path: collections are filled through
 * addItem, plain values are written through setValue, nested IAssignable values are assigned in
 * place, and ICloneableEx or ICloneable values are cloned first. setValue applies the
 * AssignBehaviour fixed in the constructor and advances the static counter that names its log
 * entries. An optional listener sees each processed property, added item and SetIfNotNull value,
 * and may replace items and values through ref.
 */
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Interfaces;
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Classes
{
	public class AssignHelper : Helper
    {
        /// <summary>
        /// Optional hook; it may be null, as every call on it here is guarded by a null check.
        /// </summary>
        protected ICloneListener listener;       
        /// <summary>
        /// May be null: every option read is guarded, and null options means no ignored names, no
        /// selector and all flags off.
        /// </summary>
        protected CloneOptions options;

		/// <summary>
		/// How setValue writes: Set writes every value, SetIfNotNull keeps the target's value for
		/// null or empty input; it is also passed on to nested assigns and clones.
		/// </summary>
		protected AssignBehaviour behaviour;
        /// <summary>
        /// Adds newItem to list after letting the listener replace it. If newItem is both
        /// IComparable and IAssignable, an existing item that compares equal (CompareTo returning
        /// 0) stands in for it: under Copy the new item's values are assigned onto that existing
        /// item, and in either case nothing is added, so such items are not duplicated. Otherwise
        /// Add is looked up by name on the property's declared type and invoked, so that type must
        /// expose a public Add taking one argument.
        /// </summary>
        protected void addItem(PropertyInfo fi, IEnumerable list, object newItem, CloneBehaviour behaviour,  AssignBehaviour assignBehaviour)
        {
            //------------------------------------
			if (listener != null)
                listener.AddItem(fi, list, ref newItem, behaviour);

            //------------------------------------
            if (newItem is IComparable && newItem is IAssignable)
            {
                foreach (object obj in list)
                {
					// Each item already in the list is cast to IComparable, so the list must hold
					// only comparable items when a comparable, assignable item arrives.
					if ((obj as IComparable).CompareTo(newItem) == 0)
					{
						if (behaviour == CloneBehaviour.Copy)
						{
							(newItem as IAssignable).AssignTo(obj, null, dataSettings, logger, assignBehaviour, listener, options);
						}
						// A match ends the call here, so the Add below is skipped even when
						// behaviour is not Copy.
						return;
					}
				}
            }

			//------------------------------------
			fi.PropertyType.GetMethod("Add").Invoke(list, new object[] { newItem });
        }

		/// <summary>
		/// Writes value to the property of instance that matches fi, resolved onto instance's own
		/// type by name or alias, so source and target types may differ.
		/// </summary>
		protected void setValue(PropertyInfo fi, object instance, object value)
        {
            PropertyInfo instanceFi = resolvePropertyInfo(fi, instance);

			switch (behaviour)
			{
				// Set writes the value as given, null included, and does not consult the listener.
				case AssignBehaviour.Set:
					instanceFi.SetValue(instance, value);
                    SELTARIX.Library.Logging.Logger.LogVar(logger, "SetValue_" + Helper.setValueCounter, value);
					break;

				case AssignBehaviour.SetIfNotNull:
					// A null value leaves the target untouched and returns before the counter is
					// advanced.
					if (value == null)
						return;

					if (listener != null)
                        listener.SetValue(fi, instance, ref value);

                    // An IEmptyAble value reporting IsEmpty is replaced by the target's current
                    // value, so the target keeps what it had; an empty source object does not
                    // overwrite a filled one.
                    if (value is IEmptyAble && (value as IEmptyAble).IsEmpty)
					{
						instanceFi.SetValue(instance, getValue(fi, instance));
                        SELTARIX.Library.Logging.Logger.LogVar(logger, "SetValue_" + Helper.setValueCounter, getValue(fi, instance));
                    }							
                    else
					{
						// value is non-null here unless the listener set it to null, in which case
						// the current value is written back.
						instanceFi.SetValue(instance, value ?? getValue(fi, instance));
                        SELTARIX.Library.Logging.Logger.LogVar(logger, "SetValue_" + Helper.setValueCounter, value ?? getValue(fi, instance));
                    }							

					break;

				default:
					throw new Exception("AssignBehaviour not yet supported");

			}

            // Advanced after each write so the next log entry gets a new name; the counter is
            // static and shared by all helpers.
            Helper.setValueCounter++;
		}
		/// <summary>
		/// from and to go to Helper; behaviour, listener and options stay with this helper and are
		/// passed on to nested assigns and clones.
		/// </summary>
		public AssignHelper(object from, object to, IDataSettings dataSettings = null, ILogger logger = null, AssignBehaviour behaviour = AssignBehaviour.Set, ICloneListener listener = null, CloneOptions options = null)
    		: base(from, to, dataSettings, logger)
        {
			this.listener = listener;
			this.options = options;

            this.behaviour = behaviour;
        }

		/// <summary>
		/// Fills newObject from this helper's source, property by property; newObject must not be
		/// null, as its type is read first. Properties come from the target's type and only
		/// writable ones are visited; each source value is found through resolvePropertyInfo, which
		/// maps the property onto the source's type.
		/// </summary>
		public void AssignTo(object newObject, long? validMask = null)
		{
            var functionLog = SELTARIX.Library.Logging.Logger.CreateChildLogger(logger, this, "AssignTo(" + newObject.GetType().Name + ")");
            SELTARIX.Library.Logging.Logger.LogVar(functionLog, "behaviour", behaviour);
            SELTARIX.Library.Logging.Logger.LogVarIfNotNull(functionLog, "newObject", newObject);

            var properties = newObject.GetType().GetProperties().Where(m => m.CanWrite).ToArray();
			foreach (PropertyInfo fi in properties)
			{
				string name = fi.Name;
				// Names listed in IgnoreProperties are skipped entirely, the listener included.
				if ((options == null)
					|| (options.IgnoreProperties == null)
					|| !options.IgnoreProperties.Contains(fi.Name))
				{
					// An attribute on the property wins; otherwise the property type's own
					// CloneAttribute is used.
					var cloneAttribute = fi.GetCustomAttribute<CloneAttribute>();
                    if (cloneAttribute == null)
                        cloneAttribute = fi.PropertyType.GetCustomAttribute<CloneAttribute>();
                    // Names starting with an underscore are skipped unless
                    // DontIgnoreDeprecatedTranslations is set.
                    if (!name.StartsWith("_") || ((options != null) && options.DontIgnoreDeprecatedTranslations))
                    {
                        //--------------------------------------------------------
                        var opLog = SELTARIX.Library.Logging.Logger.CreateChildLogger(functionLog, null, fi.Name);
                        SELTARIX.Library.Logging.Logger.LogVar(opLog, "Name", fi.Name);
                        SELTARIX.Library.Logging.Logger.LogVar(opLog, "Type", fi.PropertyType);

                        // Interfaces are found by simple name with case ignored, so an interface
                        // with that name matches whatever its namespace.
                        var copyable = (fi.PropertyType.GetInterface("ICloneable", true));
						var cloneableex = (fi.PropertyType.GetInterface("ICloneableEx", true));
						var assignable = (fi.PropertyType.GetInterface("IAssignable", true));

                        // Every property reaching here must carry a CloneAttribute, directly or on
                        // its type; a missing one stops AssignTo with an exception, leaving
                        // earlier properties already written.
                        if (cloneAttribute == null)
                            throw new Exception("Clone Attribute not defined on property: " + fi.Name);

                        // The listener below sees the declared behaviour. Then Never becomes Copy
                        // when CopyIfCloneNever is set; otherwise Never skips the property,
                        // PrimaryKey is handled only when options.PrimaryKeys is set, Copy and
                        // PrimaryKey take the copy path, and every other behaviour takes the
                        // assign-or-clone path.
                        SELTARIX.Library.Logging.Logger.LogVar(opLog, "cloneAttribute.Behaviour", cloneAttribute.Behaviour);

                        //--------------------------------------------------------
                        if (listener != null)
                            listener.ProcessProperty(fi.Name, fi.PropertyType, cloneAttribute.Behaviour, getValue(fi, from), from, fi);
                        //--------------------------------------------------------
                        if ((cloneAttribute.Behaviour == CloneBehaviour.Never)
                            && (options != null) && options.CopyIfCloneNever)
                            cloneAttribute.Behaviour = CloneBehaviour.Copy;

                        //--------------------------------------------------------
                        if (cloneAttribute.Behaviour != CloneBehaviour.Never)
                        {
                            //--------------------------------------------------------
                            if ((cloneAttribute.Behaviour != CloneBehaviour.PrimaryKey)
                                || ((options != null) && options.PrimaryKeys))
                            {
                                //--------------------------------------------------------
                                if ((cloneAttribute.Behaviour == CloneBehaviour.Copy) || (cloneAttribute.Behaviour == CloneBehaviour.PrimaryKey))
                                {
                                    //--------------------------------------------------------
                                    if ((fi.PropertyType.GetInterface("IEnumerable", true) != null)
                                        && fi.PropertyType != typeof(string)
                                        && fi.PropertyType != typeof(byte[]))
                                    {
                                        //--------------------------------------------------------
                                        var fromEnumerable = (IEnumerable)getValue(fi, from);
                                        // Copy path for collections, with string and byte[]
                                        // written whole instead: a null source collection leaves
                                        // the target as it is.
                                        if (fromEnumerable != null)
                                        {
                                            // The target collection is fetched lazily on the first
                                            // selected entry, so if the Selector rejects every
                                            // entry the target is neither created nor cleared
                                            // inside the loop.
                                            IEnumerable toEnumerable = null;

                                            //--------------------------------------------------------
                                            foreach (object fromEntry in fromEnumerable)
                                            {
												// Entries the Selector rejects are skipped; each
												// taken entry goes to addItem as is, not cloned, so
												// unless the listener replaces it both collections
												// hold the same object.
												if ((options == null)
													|| (options.Selector == null)
													|| (options.Selector.Invoke(fromEntry)))
												{
													//--------------------------------------------------------
													if (toEnumerable == null)
                                                    {
                                                        // An existing target collection is reused, so
                                                        // entries join what it already holds unless Clear is
                                                        // set.
                                                        toEnumerable = (IEnumerable)getValue(fi, newObject);

														//--------------------------------------------------------
														if (toEnumerable == null)
                                                        {
                                                            // A missing target collection is created from the
                                                            // source's runtime type with proxies stripped, which
                                                            // needs a public parameterless constructor, and
                                                            // stored before the first entry is added.
                                                            toEnumerable = (IEnumerable)Activator.CreateInstance(fromEnumerable.GetTypeNoProxy());

                                                            setValue(fi, newObject, toEnumerable);
                                                        }

														//--------------------------------------------------------
														if (cloneAttribute.Clear)
															fi.PropertyType.GetMethod("Clear").Invoke(toEnumerable, null);
                                                    }


                                                    //--------------------------------------------------------
													addItem(fi, toEnumerable, fromEntry, cloneAttribute.Behaviour, behaviour);
												}
                                            }

                                            //--------------------------------------------------------
                                            if ((toEnumerable == null) && cloneAttribute.Clear)
                                            {
                                                // With Clear set and no entry selected, an existing
                                                // target collection is still emptied, so it mirrors
                                                // an empty or fully filtered source.
                                                toEnumerable = (IEnumerable)getValue(fi, newObject);
                                                if (toEnumerable != null)
                                                    fi.PropertyType.GetMethod("Clear").Invoke(toEnumerable, null);
                                            }
                                        }

                                    }
                                    else
                                        setValue(fi, newObject, getValue(fi, from));
                                }
                                else
                                {
                                    //--------------------------------------------------------
                                    if ((assignable != null)
                                        && (getValue(fi, from) != null) && (getValue(fi, newObject) != null))
                                    {
                                        // Assign path: when the property type is IAssignable and
                                        // both sides hold a value, the source object is assigned
                                        // into the target's existing object, which stays the same
                                        // instance.
                                        var assignableFrom = (IAssignable)getValue(fi, from);
										var emptiableFrom = getValue(fi, from) as IEmptyAble;

										// Under SetIfNotNull an empty IEmptyAble source is
										// skipped, leaving the nested target untouched.
										if ((behaviour != AssignBehaviour.SetIfNotNull)
											|| (emptiableFrom == null)
											|| !emptiableFrom.IsEmpty)
                                        assignableFrom.AssignTo((IAssignable)getValue(fi, newObject), null, dataSettings, opLog, behaviour, listener, options);
                                    }
                                    else
                                    {
                                        //--------------------------------------------------------
                                        if (cloneableex != null)
                                        {
                                            // Otherwise an ICloneableEx value is cloned through
                                            // CloneEx with this helper's settings, behaviour,
                                            // listener and options, and the clone is stored; a
                                            // null source writes null, which SetIfNotNull ignores.
                                            var cloneFrom = (ICloneableEx)getValue(fi, from);
                                            if (cloneFrom != null)
                                            {
                                                var cloneTo = cloneFrom.CloneEx(dataSettings, opLog, behaviour, listener, options);
                                                setValue(fi, newObject, cloneTo);
                                            }
                                            else
                                                setValue(fi, newObject, null);
                                        }
                                        else
                                        {
                                            //--------------------------------------------------------
                                            if (copyable != null)
                                            {
                                                // A System.ICloneable value is cloned through Clone
                                                // and the copy stored; null is handled as above.
                                                var cloneFrom = (System.ICloneable)getValue(fi, from);
                                                if (cloneFrom != null)
                                                {
                                                    var cloneTo = cloneFrom.Clone();
                                                    setValue(fi, newObject, cloneTo);
                                                }
                                                else
                                                    setValue(fi, newObject, null);
                                            }
                                            else
                                            {
                                                // A collection of no cloneable type is rebuilt entry
                                                // by entry, each entry cloned by its own runtime
                                                // type; a property type that is neither is written
                                                // as the same reference.
                                                if (fi.PropertyType.GetInterface("IEnumerable", true) != null)
                                                {
                                                    //--------------------------------------------------------
                                                    var enumerable = (IEnumerable)getValue(fi, from);
                                                    IEnumerable newEnumerable = null;
                                                    // A null source is read as empty and then leaves the
                                                    // target untouched, as the Clear below also needs a
                                                    // source.
                                                    foreach (object entry in enumerable ?? Enumerable.Empty<object>())
                                                    {
														if ((options == null)
															|| (options.Selector == null)
															|| (options.Selector.Invoke(entry)))
														{
                                                            //--------------------------------------------------------
                                                            if (newEnumerable == null)
                                                            {
                                                                newEnumerable = (IEnumerable)getValue(fi, newObject);

                                                                //--------------------------------------------------------
                                                                if (newEnumerable == null)
                                                                {
                                                                    // Created from the source collection's runtime type,
                                                                    // proxies stripped; this runs only inside the loop,
                                                                    // so enumerable is non-null here.
                                                                    newEnumerable = (IEnumerable)Activator.CreateInstance(enumerable.GetTypeNoProxy());
                                                                    setValue(fi, newObject, newEnumerable);
                                                                }

                                                                if (cloneAttribute.Clear)
                                                                    fi.PropertyType.GetMethod("Clear").Invoke(newEnumerable, null);
                                                            }

															//--------------------------------------------------------
															copyable = (entry.GetTypeNoProxy().GetInterface("ICloneable", true));
															// copyable and cloneableex now describe the entry's
															// type, not the property's; ICloneableEx is
															// preferred, then ICloneable, and an entry with
															// neither throws and stops AssignTo.
															cloneableex = (entry.GetTypeNoProxy().GetInterface("ICloneableEx", true));

															if (cloneableex != null)
                                                            {
                                                                // The behaviour here is never Copy, so if addItem
                                                                // finds an equal comparable, assignable item already
                                                                // present, the clone is dropped rather than assigned
                                                                // onto it.
                                                                var cloneFrom = (ICloneableEx)entry;

                                                                //--------------------------------------------------------
                                                                addItem(fi, newEnumerable, cloneFrom.CloneEx(dataSettings, opLog, behaviour, listener, options), cloneAttribute.Behaviour, behaviour);
                                                            }
                                                            else
                                                            {
                                                                if (copyable != null)
                                                                {
                                                                    var cloneFrom = (System.ICloneable)entry;

                                                                    //--------------------------------------------------------
                                                                    addItem(fi, newEnumerable, cloneFrom.Clone(), cloneAttribute.Behaviour, behaviour);
                                                                }
                                                                else
                                                                    throw new Exception("Could not clone");
                                                            }
                                                        }
                                                    }

                                                    //--------------------------------------------------------
                                                    if ((enumerable != null) && (newEnumerable == null) && cloneAttribute.Clear)
                                                    {
                                                        // Same Clear rule as the copy path: with source
                                                        // entries present but none selected, the existing
                                                        // target collection is emptied.
                                                        newEnumerable = (IEnumerable)getValue(fi, newObject);
                                                        if (newEnumerable != null)
                                                            fi.PropertyType.GetMethod("Clear").Invoke(newEnumerable, null);
                                                    }
                                                }
                                                else
                                                    setValue(fi, newObject, getValue(fi, from));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
		}
	}
}
