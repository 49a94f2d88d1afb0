/*
 * Exposes each image name the controls use as a static property. Every read calls blank and so
 * creates a new, separate 16x16 bitmap.
 */
using System.Drawing;

namespace SELTARIX.Components.Properties
{
    /// <summary>
    /// The images the controls name. The art is missing, so each is a blank 16x16 placeholder.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap blank()
        {
            // A new bitmap of this size uses the 32-bit ARGB format with every pixel fully
            // transparent.
            return new Bitmap(16, 16);
        }

        /// <summary>
        /// Each read returns a different object, so the caller owns what it gets, and two reads are
        /// never the same reference.
        /// </summary>
        internal static Bitmap SortAscending { get { return blank(); } }
        internal static Bitmap SortDescending { get { return blank(); } }
        internal static Bitmap Zooms { get { return blank(); } }
        internal static Bitmap arrow_down { get { return blank(); } }
        internal static Bitmap arrow_right { get { return blank(); } }
        internal static Bitmap arrows_down { get { return blank(); } }
        internal static Bitmap arrows_up { get { return blank(); } }
        internal static Bitmap btn_add { get { return blank(); } }
        internal static Bitmap btn_delete { get { return blank(); } }
        internal static Bitmap btn_edit { get { return blank(); } }
        internal static Bitmap btn_select { get { return blank(); } }
        internal static Bitmap ico_copy { get { return blank(); } }
        internal static Bitmap icon_folder_black { get { return blank(); } }
    }
}
