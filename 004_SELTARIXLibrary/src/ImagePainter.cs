/*
 * Draws an image as a nine-slice: the margins split both the source and the destination into a 3x3
 * grid of cells. Corners are copied at their own size, edge cells stretch along one axis, and the
 * center stretches in both. PaintScaledImage computes four cut lines for each rectangle and asks
 * getRectangle for the matching cells.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace SELTARIX.Library {
	public class ImagePainter {
		/// <summary>
		/// cuts holds left x, top y, right x and bottom y; n from 0 to 7 walks clockwise from the
		/// top-left corner, and 8 is the center.
		/// </summary>
		protected Rectangle getRectangle(int[] cuts, int n, Rectangle r) {
			switch (n) {
				case 0:
					return new Rectangle(r.Left, r.Top, cuts[0] - r.Left, cuts[1] - r.Top);
				case 1:
					return new Rectangle(cuts[0], r.Top, cuts[2] - cuts[0], cuts[1] - r.Top);
				case 2:
					return new Rectangle(cuts[2], r.Top, r.Left + r.Width - cuts[2], cuts[1] - r.Top);
				case 3:
					return new Rectangle(cuts[2], cuts[1], r.Left + r.Width - cuts[2], cuts[3] - cuts[1]);
				case 4:
					return new Rectangle(cuts[2], cuts[3], r.Left + r.Width - cuts[2], r.Top + r.Height - cuts[3]);
				case 5:
					return new Rectangle(cuts[0], cuts[3], cuts[2] - cuts[0], r.Top + r.Height - cuts[3]);
				case 6:
					return new Rectangle(r.Left, cuts[3], cuts[0] - r.Left, r.Top + r.Height - cuts[3]);
				case 7:
					return new Rectangle(r.Left, cuts[1], cuts[0] - r.Left, cuts[3] - cuts[1]);
				case 8:
					return new Rectangle(cuts[0], cuts[1], cuts[2] - cuts[0], cuts[3] - cuts[1]);
				default:
					return new Rectangle(0, 0, 0, 0);
			}
		}

		public void PaintScaledImage(Graphics g, Image image, Rectangle dest, Margins margins) {
			Rectangle source = new Rectangle(0, 0, image.Width, image.Height);
			int[] cutsDest = new int[4];
			int[] cutsSource = new int[4];

			cutsDest[0] = margins.Left + dest.Left;
			cutsSource[0] = margins.Left + source.Left;

			cutsDest[1] = margins.Top + dest.Top;
			cutsSource[1] = margins.Top + source.Top;

			cutsDest[2] = dest.Left + dest.Width - margins.Right;
			cutsSource[2] = source.Left + source.Width - margins.Right;

			cutsDest[3] = dest.Top + dest.Height - margins.Bottom;
			cutsSource[3] = source.Top + source.Height - margins.Bottom;



			// Example: a 30x30 image with 10-pixel margins drawn into 100x60 at (0, 0) maps the
			// 10x10 source center onto an 80x40 cell; empty cells, such as corners when a margin
			// is zero, are skipped.
			for (int i = 0; i < 9; i++) {
				Rectangle destRect = getRectangle(cutsDest, i, dest);
				Rectangle sourceRect = getRectangle(cutsSource, i, source);

				if (destRect.Width > 0 && destRect.Height > 0) {
					g.DrawImage(image, destRect, sourceRect, GraphicsUnit.Pixel);
				}
			}
		}
	}


}
