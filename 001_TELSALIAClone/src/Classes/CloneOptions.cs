/*
 * Settings for one assign or clone run: flags for primary keys, Never properties and underscore
 * names, names to skip, an entry filter, and an initially empty AlreadyCloned list.
 */
using System;
using System.Collections.Generic;

namespace TELSALIA.Clone.Classes
{
	public class CloneOptions
	{
        public bool PrimaryKeys { get; set; }
		public bool CopyIfCloneNever { get; set; }
		public bool DontIgnoreDeprecatedTranslations { get; set; }
		public string[] IgnoreProperties { get; set; }
		public List<object> AlreadyCloned { get; set; }
        public Func<object, bool> Selector { get; set; }

		public CloneOptions()
		{
			AlreadyCloned = new List<object>();
        }
    }
}
