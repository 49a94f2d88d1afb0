using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELTARIX.Components.Classes.FontAwesome
{
    /// <summary>
    /// Draws FontAwesome 4.7 glyphs, named as in its style sheet ("pencil", "window_close" or
    /// "window-close"), as images. The installed font "FontAwesome" and the names come from
    /// Debian's fonts-font-awesome package; where it is not installed, or a name is unknown, the
    /// image stays blank.
    /// </summary>
    public static class fa
    {
        public static string CssFile = "/usr/share/fonts-font-awesome/css/font-awesome.css";

        private static FontFamily family;
        private static Dictionary<string, string> glyphs;

        private static void load()
        {
            if (glyphs != null)
                return;
            var names = new Dictionary<string, string>();
            if (File.Exists(CssFile) && new InstalledFontCollection().Families.Any(m => m.Name == "FontAwesome"))
            {
                family = new FontFamily("FontAwesome");
                // A rule lists one or more names (aliases) for one code point:
                // .fa-remove:before, .fa-times:before { content: "\f00d"; }
                foreach (Match rule in Regex.Matches(File.ReadAllText(CssFile), @"((?:\.fa-[\w-]+:before\s*,?\s*)+)\{\s*content:\s*""\\([0-9a-f]+)"""))
                {
                    string ch = char.ConvertFromUtf32(Convert.ToInt32(rule.Groups[2].Value, 16));
                    foreach (Match name in Regex.Matches(rule.Groups[1].Value, @"\.fa-([\w-]+):before"))
                        names[name.Groups[1].Value] = ch;
                }
            }
            glyphs = names;
        }

        /// <summary>
        /// The character of a glyph, or null when the name is unknown or the font is missing.
        /// </summary>
        public static string GetChar(string glyph)
        {
            load();
            string ch;
            if (glyph == null || !glyphs.TryGetValue(glyph.Replace('_', '-'), out ch))
                return null;
            return ch;
        }

        private static Font glyphFont(float size, FontStyle style)
        {
            return new Font(family, size, style, GraphicsUnit.Pixel);
        }

        private static Graphics prepare(Image image)
        {
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            return g;
        }

        /// <summary>
        /// A square image of size pixels with the glyph centred in it.
        /// </summary>
        public static Image GetImage(string glyph, int size, FontStyle fontStyle, Brush brush)
        {
            Bitmap image = new Bitmap(size, size);
            string ch = GetChar(glyph);
            if (ch == null)
                return image;
            using (Graphics g = prepare(image))
            using (Font font = glyphFont(size * 0.85f, fontStyle))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(ch, font, brush, new RectangleF(0, 0, size, size), format);
            }
            return image;
        }

        public static Image GetImage(string glyph, int size, FontStyle fontStyle, Color color)
        {
            using (Brush brush = new SolidBrush(color))
                return GetImage(glyph, size, fontStyle, brush);
        }

        public static Image GetImage(string glyph, int size, Brush brush)
        {
            return GetImage(glyph, size, FontStyle.Regular, brush);
        }

        public static Image GetImage(string glyph, Brush brush)
        {
            return GetImage(glyph, 16, FontStyle.Regular, brush);
        }

        public static Image GetImage(string glyph, Brush brush, string text, Brush textBrush)
        {
            return GetImage(SystemFonts.DefaultFont, glyph, brush, text, SystemFonts.DefaultFont, textBrush);
        }

        /// <summary>
        /// The glyph, as high as font, with text after it.
        /// </summary>
        public static Image GetImage(Font font, string glyph, Brush brush, string text, Font textFont, Brush textBrush)
        {
            int size = (int)Math.Ceiling(font.GetHeight());
            Size textSize;
            using (Bitmap measure = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(measure))
                textSize = Size.Ceiling(g.MeasureString(text ?? "", textFont));
            Bitmap image = new Bitmap(size + textSize.Width, Math.Max(size, textSize.Height));
            using (Image glyphImage = GetImage(glyph, size, FontStyle.Regular, brush))
            using (Graphics g = prepare(image))
            {
                g.DrawImage(glyphImage, 0, (image.Height - size) / 2, size, size);
                g.DrawString(text ?? "", textFont, textBrush, size, (image.Height - textSize.Height) / 2);
            }
            return image;
        }
    }
}
