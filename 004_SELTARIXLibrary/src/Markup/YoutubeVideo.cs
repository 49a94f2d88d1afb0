/*
 * Markup element for an embedded YouTube video with size, title, address, and extra iframe
 * attributes held as an untyped object.
 */
namespace SELTARIX.Library.Markup
{
    public class YoutubeVideo : Element
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public string Title { get; set; }

        public string YoutubeUrl { get; set; }

        public object HtmlAttributesIFrame { get; set; }
    }
}
