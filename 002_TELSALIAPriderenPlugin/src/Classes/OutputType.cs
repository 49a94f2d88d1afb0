/*
 * Kinds of output the startup arguments can request, parsed case-insensitively by name.
 */
namespace TELSALIA.Prideren.Plugin.Classes
{
    public enum OutputType
    {
        Picture,
        Pdf,
        Thumbnail,
        Status
    }
}
