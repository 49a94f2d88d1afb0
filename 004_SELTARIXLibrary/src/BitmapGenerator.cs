/*
 * Renders a stack of layers into a new bitmap. Generate creates the bitmap at the stored size,
 * then calls BeginDrawTo, DrawToInternal and EndDrawTo for each layer in Layers on one shared
 * Graphics, so later layers paint over earlier ones.
 */
using System.Drawing;

namespace SELTARIX.Library
{
    /// <summary>
    /// Draws its layers in list order onto a new bitmap of the given size.
    /// </summary>
    public class BitmapGenerator
    {
        protected int width;
        public int Height { get; }
        public Layers Layers { get; } = new Layers();

        public BitmapGenerator(int width, int height)
        {
            this.width = width;
            Height = height;
        }

        public Bitmap Generate()
        {
            Bitmap bitmap = new Bitmap(width, Height);
            Rectangle rect = new Rectangle(0, 0, width, Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                foreach (GraphicsLayer layer in Layers)
                {
                    layer.BeginDrawTo(g, rect);
                    // Only a MatrixLayer passes its Matrix; every other layer gets null.
                    layer.DrawToInternal(g, rect, (layer as MatrixLayer)?.Matrix);
                    layer.EndDrawTo(g, rect);
                }
            }
            // The Graphics is disposed before the return, and the caller owns the bitmap.
            return bitmap;
        }
    }
}
