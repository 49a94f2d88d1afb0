/*
 * Paints the layer's bounds as a rectangle filled with one brush and outlined with one pen.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SELTARIX.Library{
	public class RectangleLayer : BoundsLayer {
		protected Pen pen=Pens.Black;
		protected Brush brush=Brushes.White;
		
		public RectangleLayer(Pen pen,Brush brush,Rectangle rect):base(rect){
			this.pen=pen;
			this.brush=brush;
		}
		public RectangleLayer(Pen pen,Brush brush,int x,int y,int width,int height):base(x,y,width,height){
			this.pen=pen;
			this.brush=brush;
		}
		public override void DrawTo(Graphics g,Rectangle rect,Matrix matrix){
			// The fill goes first so the outline is drawn on top of it.
			g.FillRectangle(brush,this.rect);
			g.DrawRectangle(pen,this.rect);
		}
	}
}
