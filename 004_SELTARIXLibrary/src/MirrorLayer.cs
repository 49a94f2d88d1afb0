using System.Drawing;
using System.Drawing.Drawing2D;

namespace SELTARIX.Library
{
    /// <summary>
    /// Draws its layers once more, reflected at the top edge of its bounds and clipped to them:
    /// a reflection below the mirrored layers.
    /// </summary>
    public class MirrorLayer : BoundsLayer
    {
        public Layers Layers { get; } = new Layers();

        public MirrorLayer(Rectangle rect) : base(rect)
        {
        }

        public override void DrawTo(Graphics g, Rectangle rect, Matrix matrix)
        {
            GraphicsState mirrorState = g.Save();
            g.SetClip(this.rect);
            g.MultiplyTransform(new Matrix(1, 0, 0, -1, 0, 2 * this.rect.Top));
            foreach (GraphicsLayer layer in Layers)
            {
                layer?.DrawToInternal(g, rect, matrix);
            }
            g.Restore(mirrorState);
        }
    }
}
