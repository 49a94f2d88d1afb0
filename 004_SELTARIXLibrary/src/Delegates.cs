namespace SELTARIX.Library
{
	/// <summary>
	/// Holds delegate types shared across the library.
	/// </summary>
	public class Delegates
	{

		/// <summary>
		/// This delegates is used in several cases when a list of objects are to be iterated,
		/// for processing, and the current number of row, as well as the number of rows in total
		/// are used to update a progress bar.
		/// </summary>
		public delegate void ProcessNextLine(int current, int max);
	}
}
