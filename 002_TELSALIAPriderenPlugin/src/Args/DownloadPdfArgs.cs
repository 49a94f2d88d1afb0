/*
 * Carries the image-resolution cap that DownloadPdf sends as the maxImageDpi query value.
 */
namespace TELSALIA.Prideren.Plugin.Args
{
    public class DownloadPdfArgs
    {
        public int MaxImageDPI { get; set; }
    }
}
