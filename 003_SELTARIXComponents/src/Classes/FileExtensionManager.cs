/*
 * Keeps one shared image list of small file-type icons and maps each extension to its index. An
 * icon is looked up only the first time its extension is seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace SELTARIX.Components.Classes
{
    public static class FileExtensionManager
    {
        public static List<Icon> icons = new List<Icon>();
        public static Dictionary<string, int?> iconCache = new Dictionary<string, int?>();
        public static ImageList SmallImages = new ImageList();

        public static int GetSmallImageIndexForExtension(string ext)
        {
            // The lock stops two threads from both adding an icon for the same new extension.
            lock (iconCache)
            {
                if (!iconCache.ContainsKey(ext))
                {
                    Icon extIcon = SELTARIX.Library.Files.GetIconForExt(ext);
                    if (extIcon == null)
                    {
                        // A null entry records that no icon exists, so the lookup is not repeated
                        // and callers get -1.
                        iconCache.Add(ext, null);
                    }
                    else
                    {
                        icons.Add(extIcon);
                        // The count read before the Add is the index the new icon receives. For
                        // example, with 3 images already present, it lands at index 3.
                        iconCache.Add(ext, SmallImages.Images.Count);
                        SmallImages.Images.Add(extIcon);
                    }
                }
                return iconCache[ext] == null ? -1 : (int)iconCache[ext];
            }
        }

        /// <summary>
        /// Extensions are cached exactly as returned, and the dictionary is case-sensitive, so
        /// ".TXT" and ".txt" get separate entries.
        /// </summary>
        public static int GetSmallImageIndexForFilename(string filename)
        {
            return GetSmallImageIndexForExtension(Path.GetExtension(filename));
        }
    }
}
