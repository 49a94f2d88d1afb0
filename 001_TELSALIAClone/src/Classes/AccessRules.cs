/*
 * Holds read, write and delete flags; the bool constructor sets all three to the given value.
 */
namespace TELSALIA.Clone.Classes
{
	public class AccessRules
	{
		public AccessRules()
		{
		}

		public AccessRules(bool all)
		{
			CanDelete = all;
			CanWrite = all;
			CanDelete = all;
			CanRead = all;
		}

		public bool CanRead { get; set; }
		public bool CanWrite { get; set; }
		public bool CanDelete { get; set; }
    }
}
