/*
 * Draws an image into the layer's bounds, stretched to fit exactly or, when Proportional is set,
 * scaled evenly from its top-left corner.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SELTARIX.Library{
	public class ImageLayer : BoundsLayer {
		protected Image image;
		protected bool proportional;
		
		
		public Image Image { get { return image; } }
		
		/// <summary>
		/// Bounds take the image's own pixel size at the origin, so image cannot be null here.
		/// </summary>
		public ImageLayer(Image image):base(0,0,image.Width,image.Height){
			this.image=image;
		}
		public ImageLayer(Image image,Rectangle rect,Repeat repeat):base(rect){
			this.image=image;
			this.repeat=repeat;
		}
		public ImageLayer(Image image,int x,int y):base(x,y,image.Width,image.Height){
			this.image=image;
		}
		public ImageLayer(Image image,int x,int y,Matrix matrix):base(x,y,image.Width,image.Height){
			this.image=image;
			this.matrix=matrix;
		}
		public ImageLayer(Image image,int x,int y,int width,int height):base(x,y,width,height){
			this.image=image;
		}
		public ImageLayer(Image image,int x,int y,int width,int height,Matrix matrix):base(x,y,width,height){
			this.image=image;
			this.matrix=matrix;
		}
		
		public override void DrawTo(System.Drawing.Graphics g,Rectangle rect,Matrix matrix){
			if(image==null)return;
			if(!proportional){
				g.DrawImage(image,this.rect);
				return;
			}
			double ws=(double)this.rect.Width/image.Width;
			double hs=(double)this.rect.Height/image.Height;
			
			// Both axes use the larger ratio, so the image covers the whole rectangle and may
			// spill past it: a 200x100 rect and a 100x100 image give scale 2 and a 200x200 target.
			if(ws<hs)ws=hs;else hs=ws;
			
			Rectangle target=new Rectangle(this.rect.X,this.rect.Y,(int)(image.Width*ws),(int)(image.Height*hs));
			
			g.DrawImage(image,target);
		}
		public bool Proportional{
			get{return proportional;}
			set{proportional=value;}
		}
	}
}
