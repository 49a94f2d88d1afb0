/*
 * Keeps a named list of string keys that is persisted as one comma-separated value, either in an
 * IKeyStore under Name or in a text file. The Load methods append to Keys rather than replace it.
 * GetIDS reads the keys as 64-bit numbers, and GetOrdered sorts entities by the position of their
 * ID in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Components.Classes
{
	public class ListCheckboxes
	{
		public ListCheckboxes()
		{}

		/// <summary>
		/// When a key store is given, the stored keys are loaded into the new empty list right
		/// away.
		/// </summary>
		public ListCheckboxes(string name, bool def, SELTARIX.Library.IKeyStore keyStore = null)
		{
			Name = name;
			Default = def;
			Keys = new List<string>();
			if (keyStore != null)
				Load(keyStore);
		}

		public ListCheckboxes(string name, List<string> keys)
		{
			Name = name;
			Keys = keys;
		}

		public string Name { get; set; }
		public List<string> Keys { get; set; }
		public bool Default { get; set; }
		public override string ToString()
		{
			return Name;
		}

		public void Save(SELTARIX.Library.IKeyStore keyStore)
		{
			keyStore.SetValue(Name, SELTARIX.Library.Strings.ListStringCombine<string>(Keys, m=>m, ",") ?? "");
		}

		public void Delete(SELTARIX.Library.IKeyStore keyStore)
		{
			keyStore.DeleteValue(Name);
		}
		public void Load(SELTARIX.Library.IKeyStore keyStore)
		{
			string keys = Convert.ToString(keyStore.GetValue(Name, ""));
			// A missing or empty stored value adds no key.
			if (!string.IsNullOrEmpty(keys))
				Keys.AddRange(keys.Split(','));
		}

		public void Save(string filename)
		{
			System.IO.File.WriteAllText(filename, SELTARIX.Library.Strings.ListStringCombine<string>(Keys, m => m, ",") ?? "");
		}

		public void Load(string filename)
		{
			// An empty file adds no key.
			Keys.AddRange(System.IO.File.ReadAllText(filename).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public long[] GetIDS()
		{
			return Keys.ConvertAll(m => Convert.ToInt64( m) ).ToArray();
		}

		public IEnumerable<T> GetOrdered<T>(IEnumerable<T> entities) where T : class
		{
			List<long> ids = GetIDS().ToList();
			// Example: keys "7,3" and entities with IDs 3, 5 and 7 give the order 5, 7, 3, because
			// an ID that is not in the list has index -1 and sorts first.
			return entities.ToList().OrderBy(m => ids.IndexOf(Convert.ToInt64(TELSALIA.Clone.Classes.Cloneable.GetID(m))));
		}
	}
}
