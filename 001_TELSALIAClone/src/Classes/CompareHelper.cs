/*
 * Compares a source object with a target and records which properties differ. CompareWith visits
 * the source type's writable properties whose CompareInfoAttribute has Compare set, reads both
 * values through Helper.getValue, and hands each mismatch to addDifference, which fills
 * DifferentProperties and a matching text in Differences. Strings and value types compare by
 * Equals, Copy properties holding objects compare by ID through getID, collections go through
 * equalsCollection with nested Cloneable items using their own CompareWith, and any other class
 * throws.
 */
using TELSALIA.Clone.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TELSALIA.Clone.Extensions;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Classes
{
	public class CompareHelper : Helper
    {
        protected CompareBehaviour behaviour;

        /// <summary>
        /// Filled in step with Differences, one entry each per differing property.
        /// </summary>
        public List<PropertyInfo> DifferentProperties { get; set; }
        public List<string> Differences { get; set; }

        public CompareHelper(object from, object to, Interfaces.IDataSettings dataSettings = null, ILogger logger = null, CompareBehaviour behaviour = CompareBehaviour.DifferentFrom)
            : base(from, to, dataSettings, logger)
        {
            this.behaviour = behaviour;
            DifferentProperties = new List<PropertyInfo>();
            Differences = new List<string>();
        }

		/// <summary>
		/// Reads an ID by convention: first a property named after the proxy-stripped type plus ID
		/// (type Order gives OrderID), then one named after its base type, then plain ID; null when
		/// none exists.
		/// </summary>
		public object getID(object fromObject)
        {
            Type type = fromObject.GetTypeNoProxy();
            PropertyInfo id = type.GetProperty(type.Name + "ID");

            if (id != null)
                return id.GetValue(fromObject, null);
			
			id = type.BaseType.GetProperty(type.BaseType.Name + "ID");
			if (id != null)
                return id.GetValue(fromObject, null);

			id = type.GetProperty("ID");
            if (id != null)
                return id.GetValue(fromObject, null);

			return null;
        }

		/// <summary>
		/// Every item of the first collection must match, by CompareTo, an item of the second that
		/// also compares equal, and every item of the second must match one of the first.
		/// </summary>
		protected bool equalsCollection(IEnumerable collection1, IEnumerable collection2, PropertyInfo fi, out string differences)
		{
			differences = null;
			bool equal = true;

            foreach (object fromValue in collection1)
            {
                bool bFound = false;
                foreach (object toValue in collection2)
                {
					// Items of collection1 must be IComparable; the inner loop goes on after a
					// match, so every equal item in collection2 is checked.
					if ((fromValue as IComparable).CompareTo(toValue) == 0)
                    {
                        bFound = true;
                        // When both items are Cloneable their own CompareWith decides; a nested
                        // mismatch marks the result false yet scanning goes on.
                        if ((fromValue is Cloneable) &&
                            (toValue is Cloneable))
                        {
							// Differences gathers the texts of all differing nested items.
							string itemDifferences;
							if ((fromValue as Cloneable).CompareWith(toValue, out itemDifferences) == 0)
							{
								continue;
							}
							else
							{
								differences = (differences == null) ? itemDifferences : differences + ", " + itemDifferences;
								equal = false;
							}
						}
						else if (!(fromValue is string) && fromValue.GetType().IsClass)
							throw new Exception("Can't compare");
					}
                }

                // An unmatched item returns false at once, possibly with only part of the
                // difference text.
                if (!bFound)
                    return false;
            }

            // The reverse pass only checks that each item exists in collection1, so counts are
            // ignored: {1, 1, 2} and {1, 2} compare equal.
            foreach (object toValue in collection2)
                if (!collection1.Cast<object>().Any(m => (m as IComparable).CompareTo(toValue) == 0))
                    return false;

            return equal;
		}

		/// <summary>
		/// value1 must be non-null; CompareWith settles null cases before calling.
		/// </summary>
		protected bool equals(object value1, object value2, PropertyInfo fi, out string differences)
		{
			differences = null;

			//----------------------------------------------
			if (!(value1 is string) && value1.GetType().IsClass)
            {
                var cloneAttr = fi.GetCustomAttribute<CloneAttribute>();
				// For a Copy property holding an object, two found IDs decide equality as Int64
				// values, so an int 5 and a long 5 are equal; if either ID is missing the check
				// falls through to collections.
				if ((cloneAttr != null) && (cloneAttr.Behaviour == CloneBehaviour.Copy))
				{
					//----------------------------------------------
					var fromValueId = getID(value1);
					var toValueId = getID(value2);

					if ((fromValueId != null) && (toValueId != null))
					{
						return (Convert.ToInt64(fromValueId) == Convert.ToInt64(toValueId));
					}
				}

				//----------------------------------------------
				if ((value1 is IEnumerable) && (value2 is IEnumerable))
                {
					// Collections are compared only when both sides are IEnumerable; any other
					// class value throws below.
					return equalsCollection(value1 as IEnumerable, value2 as IEnumerable, fi, out differences);
                }

                throw new Exception("Class compare not supported: " + value1.GetType().Name);
            }

            // Strings and value types use Equals, with value1's type deciding.
            return value1.Equals(value2);
		}

		/// <summary>
		/// Records fi and its text; for a property Lines without a Description attribute and nested
		/// text Qty, the entry is Lines(Qty).
		/// </summary>
		protected void addDifference(PropertyInfo fi, string differences)
		{
			//----------------------------------------------
			DifferentProperties.Add(fi);

			//----------------------------------------------
			string description = getDescription(fi);

			//----------------------------------------------
			if (!string.IsNullOrEmpty(differences))
				description += "(" + differences + ")";

			//----------------------------------------------
			Differences.Add(description);
        }

		/// <summary>
		/// Returns 1 when DifferentProperties is non-empty, else 0. The lists are not cleared here,
		/// so a second call adds to earlier results and returns 1 if an earlier call found a
		/// difference.
		/// </summary>
		public int CompareWith()
		{
			//----------------------------------------------
			var fromProperties = from.GetType().GetProperties().Where(m => m.CanWrite).ToArray();
			
			//----------------------------------------------
			foreach (PropertyInfo fi in fromProperties)
			{
				//----------------------------------------------
				var compareInfoAttr = fi.GetCustomAttribute<CompareInfoAttribute>();
				
				//----------------------------------------------
				if (compareInfoAttr != null && compareInfoAttr.Compare)
				{
					//----------------------------------------------
					object fromValue = getValue(fi, from);
					// The target value goes through resolvePropertyInfo, so to may be of another
					// type whose matching property is found by name or alias.
					object toValue = getValue(fi, to);

					// Only DifferentFrom is handled; any other behaviour records nothing for this
					// property.
					switch (behaviour)
					{
						// Both null counts as equal, exactly one null as different, and two values
						// go to equals.
						case CompareBehaviour.DifferentFrom:
							{

								//----------------------------------------------
								string differences = null;

								//----------------------------------------------
								if ((fromValue == null) ? (toValue != null) : ((toValue == null) || !equals(fromValue, toValue, fi, out differences)))
									//----------------------------------------------
									addDifference(fi, differences);
							}
							break;
					}
				}
			}

			//----------------------------------------------
			return (DifferentProperties.Count > 0) ? 1 : 0;
		}
	}
}
