/*
 * Caches rendered glyph images in one WinForms ImageList and hands out their indices, building a
 * string key from each request's glyph, colours, style, size or text. The first request for a key
 * renders the image (through fa.GetImage, or a caller's function for languages), appends it and
 * records its index. Later requests with the same key return that index without rendering. The
 * constructor renders a sample glyph once to fix the list's square image size, which every later
 * image is scaled to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SELTARIX.Components.Classes.FontAwesome;

namespace SELTARIX.Components.Components
{
    public class GlyphImageList
    {
        public int Size { get; internal set; } = 12;
        public System.Windows.Forms.ImageList ImageList { get; internal set; } = null;
        /// <summary>
        /// Maps each request key to the position of its image in ImageList; entries are only ever
        /// added, so a stored index stays correct as long as nothing else removes images from the
        /// list.
        /// </summary>
        protected Dictionary<string, int> glyphs = new Dictionary<string, int>();
        
        public GlyphImageList(int size = 12)
        {
            this.Size = size;
            var img = fa.GetImage("window_close", size, FontStyle.Regular, Color.Black);
            this.ImageList = new System.Windows.Forms.ImageList();
            // The side is the larger of the sample's width and height, so the slots are square;
            // ImageList scales each added image to this size, including ones rendered at a
            // different size by the size overload.
            this.ImageList.ImageSize = new System.Drawing.Size(Math.Max(img.Width, img.Height), Math.Max(img.Width, img.Height));
        }

        public int GetGlyph(string glyph, Color color, FontStyle fontStyle)
        {
            // The key holds glyph, colour, style and size, so each of them gets its own image.
            string key = glyph + "-" + color.ToString() + "-" + fontStyle + "-" + Size;
            if (glyphs.ContainsKey(key))
                return glyphs[key];
            else
            {
                // The index is taken before Add because Add appends at the end: with 3 images
                // already stored, the new one lands at index 3.
                glyphs[key] = ImageList.Images.Count;
                ImageList.Images.Add(fa.GetImage(glyph, Size, fontStyle, color));
                return glyphs[key];
            }
        }
        public int GetGlyph(string glyph, int size, Color color, FontStyle fontStyle)
        {
            // Same key layout as the size-less overload, so asking for the instance Size here
            // shares that overload's cached entry.
            string key = glyph + "-" + color.ToString() + "-" + fontStyle + "-" + size;
            if (glyphs.ContainsKey(key))
                return glyphs[key];
            else
            {
                glyphs[key] = ImageList.Images.Count;
                ImageList.Images.Add(fa.GetImage(glyph, size, fontStyle, color));
                return glyphs[key];
            }
        }
        public int GetGlyph(string glyph, Color color)
        {
            return GetGlyph(glyph, color, FontStyle.Regular);
        }
        public int GetGlyph(Font font, string glyph, Color color, string text, Font textFont, Color textColor)
        {
            // The key leaves out font and textFont, so a second call differing only in fonts gets
            // the image cached by the first.
            string key = glyph + "-" + text + "-" + color.ToString() + "-" + textColor.ToString();
            if (glyphs.ContainsKey(key))
                return glyphs[key];
            else
            {
                glyphs[key] = ImageList.Images.Count;
                ImageList.Images.Add(fa.GetImage(font, glyph, new SolidBrush(color), text, textFont, new SolidBrush(textColor)));
                return glyphs[key];
            }
        }
        public int GetGlyph(string glyph, Brush brush, string text, Brush textBrush)
        {
            // A solid brush is keyed by its colour, any other brush by the instance, so each
            // brush gets its own image.
            string key = glyph + "-" + text + "-" + ((brush as SolidBrush)?.Color.ToString() ?? brush.GetHashCode().ToString()) + "-" + ((textBrush as SolidBrush)?.Color.ToString() ?? textBrush.GetHashCode().ToString());
            if (glyphs.ContainsKey(key))
                return glyphs[key];
            else
            {
                glyphs[key] = ImageList.Images.Count;
                ImageList.Images.Add(fa.GetImage(glyph, brush, text, textBrush));
                return glyphs[key];
            }
        }

        public int GetGlyph(string glyph)
        {
            return GetGlyph(glyph, Color.Black, FontStyle.Regular);
        }


        public int GetLanguage(string iso, Func<string, Image> getFunc)
        {
            // The "lang-" prefix keeps language entries apart from glyph keys, and getFunc runs
            // only on the first request for each code.
            string key = "lang-" + iso;
            if (glyphs.ContainsKey(key))
                return glyphs[key];
            else
            {
                glyphs[key] = ImageList.Images.Count;
                ImageList.Images.Add(getFunc(iso));
                return glyphs[key];
            }
        }

        public Image GetImage(string glyph, Color color)
        {
            // Looks up the cached or newly added image by the index GetGlyph returns.
            return ImageList.Images[GetGlyph(glyph, color, FontStyle.Regular)];
        }

        public Image GetImage(string glyph, int size, Color color)
        {
            return ImageList.Images[GetGlyph(glyph, size, color, FontStyle.Regular)];
        }

    }
}
