/*
 * Draws a text caption into the layer's own rectangle with a given font, brush and string format.
 * When HaloColor is set, the caption is first drawn eight times in that colour, each copy shifted
 * by one pixel, and then once in its own brush on top, which gives the text an outline.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SELTARIX.Library
{
    /// <summary>
    /// A caption drawn into its bounds; with a HaloColor the text first gets a one pixel outline
    /// in that colour.
    /// </summary>
    public class TextLayer : BoundsLayer
    {
        protected string caption;
        protected Font font;
        protected Brush brush;
        protected StringFormat stringFormat;

        public Color HaloColor { get; set; } = Color.Empty;

        public TextLayer(string caption, Font font, Brush brush, Rectangle rect, StringFormat stringFormat, Repeat repeat) : base(rect)
        {
            this.caption = caption;
            this.font = font;
            this.brush = brush;
            this.stringFormat = stringFormat;
            this.repeat = repeat;
        }

        public override void DrawTo(Graphics g, Rectangle rect, Matrix matrix)
        {
            // A null or empty caption draws nothing, not even the halo.
            if (string.IsNullOrEmpty(caption)) return;
            if (!HaloColor.IsEmpty)
            {
                using (Brush halo = new SolidBrush(HaloColor))
                {
                    // The two loops visit the nine offsets from -1 to 1 and skip (0,0), so eight
                    // copies are drawn; for example, (-1,-1) lands one pixel up and to the left.
                    for (int dx = -1; dx <= 1; dx++)
                        for (int dy = -1; dy <= 1; dy++)
                            if (dx != 0 || dy != 0)
                                g.DrawString(caption, font, halo, new RectangleF(this.rect.X + dx, this.rect.Y + dy, this.rect.Width, this.rect.Height), stringFormat);
                }
            }
            // The caption is drawn last so that it covers the centre of the halo copies.
            g.DrawString(caption, font, brush, this.rect, stringFormat);
        }
    }
}
