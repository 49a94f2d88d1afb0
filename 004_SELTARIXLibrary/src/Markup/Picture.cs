/*
 * Holds a picture's source, alt text, size, stretch mode, scaling flag and an optional loader.
 */
namespace SELTARIX.Library.Markup
{
	public class Picture : Element
	{
		public IPictureLoader Loader { get; set; }

		public string Source { get; set; }

		public string Alt { get; set; }

		public string Stretch { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public bool ScaleSmallest { get; set; }
	}
}
