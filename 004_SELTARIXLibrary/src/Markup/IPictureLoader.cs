/*
 * Declares a picture download at a given size, whose handler receives the file name and the tag
 * that was passed in.
 */
namespace SELTARIX.Library.Markup
{
    public delegate void DownloadFinishedHandler(object sender, string filename, object tag);

    public interface IPictureLoader
    {
        void Download(Picture picture, int width, int height, DownloadFinishedHandler handler, object control, object tag);
    }
}
