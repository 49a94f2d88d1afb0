/*
 * Static GDI+ helpers that rescale, crop, rotate, round, tint or mask images, plus drawing
 * routines for soft shadows, outlined text and rounded rectangles. Most methods draw the source
 * through a fresh Graphics onto a new Bitmap and return it, leaving disposal of the result to the
 * caller. The proportional variants first compute a target size and then hand it to Rescale or
 * RescaleHighQuality. MakeGrayscaleFast, MakeColorFast and MakeMasked instead lock the caller's
 * bitmap as 32bpp ARGB and rewrite its bytes in place through pointers, so the assembly needs
 * unsafe code. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace SELTARIX.Library {
	public sealed class Graphic {
		/// <summary>
		/// This display string is kept separately from the switch in IsValidByFileExtension, so the
		/// two have to be changed together.
		/// </summary>
		public static string ValidFileExtensionsToA() {
			return ".jpg; jpeg";
		}

		public static bool IsValidByFileExtension(string filename) {
			// The extension is upper-cased before matching, so .jpg, .JPG and .Jpeg all pass; a
			// name with no extension yields an empty string and returns false.
			switch (Path.GetExtension(filename).ToUpper()) {
				case ".JPG":
				case ".JPEG":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Stretches the image to exactly width by height, ignoring aspect ratio, onto a bitmap
		/// cleared to transparent; it differs from RescaleHighQuality only in the smoothing
		/// setting.
		/// </summary>
		public static Image Rescale(Image image, int width, int height) {
			Bitmap newImage = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(newImage)) {
				g.Clear(Color.FromArgb(0, Color.White));
				g.SmoothingMode = SmoothingMode.None;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
				return newImage;
			}
		}
		/// <summary>
		/// Rotation is about the center: the transforms apply to each point in reverse call order,
		/// so a source point is shifted by half the source size, rotated, then moved to the middle
		/// of the width by height canvas; parts that rotate past the canvas are clipped.
		/// </summary>
		public static Image RotateImage(Image img, float rotationAngle, int width, int height) {
			//create an empty Bitmap image
			Bitmap bmp = new Bitmap(width, height);
			// DrawImage with only a point draws at physical size, so copying the source DPI keeps
			// the picture at one pixel per pixel.
			bmp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
			//turn the Bitmap into a Graphics object
			using (Graphics gfx = Graphics.FromImage(bmp)) {
				gfx.SmoothingMode = SmoothingMode.HighQuality;
				gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
				//now we set the rotation point to the center of our image
				gfx.TranslateTransform((float)width / 2, (float)height / 2);
				//now rotate the image
				gfx.RotateTransform(rotationAngle);
				gfx.TranslateTransform(-(float)img.Width / 2, -(float)img.Height / 2);
				gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
				//set the InterpolationMode to HighQualityBicubic so to ensure a high
				//quality image once it is transformed to the specified size
				//now draw our new image onto the graphics object
				gfx.DrawImage(img, new Point(0, 0));
			}
			return bmp;
		}
		public static Image RotateImage(Image img, float rotationAngle) {
			// The canvas keeps the source size, so turning a square by 45 degrees cuts off its
			// corners.
			return RotateImage(img, rotationAngle, img.Width, img.Height);
		}

		public static Image RescaleProportional(Image image, int maxWidth, int maxHeight) {
			double wf = (double)maxWidth / image.Width;
			double hf = (double)maxHeight / image.Height;
			// Using the smaller factor for both axes keeps the whole image inside the limits with
			// its aspect ratio.
			if (wf > hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			// Math.Round defaults to round-half-to-even: 400x300 into 100x100 gives factor 0.25
			// for both axes, and 100.5 becomes 100 while 75.5 becomes 76.
			int resultW = (int) Math.Round(image.Width * wf + 0.5);
			int resultH = (int) Math.Round(image.Height * hf + 0.5);
			return Rescale(image, resultW, resultH);
		}

		/// <summary>
		/// Fits the image as RescaleProportional does, then centers that copy on a canvas of
		/// exactly maxWidth by maxHeight and disposes the copy. For 400x300 into 100x100 the 100x76
		/// copy is drawn at (0, 12); the canvas is not cleared, so the uncovered bands keep the new
		/// bitmap's initial pixels.
		/// </summary>
		public static Image RescaleProportionalExact(Image image, int maxWidth, int maxHeight) {
			using (Image resized = RescaleProportional(image, maxWidth, maxHeight)) {
				Bitmap bmpResulTImage = new Bitmap(maxWidth, maxHeight);
				using (Graphics gfx = Graphics.FromImage(bmpResulTImage)) {
					gfx.DrawImage(resized, bmpResulTImage.Width / 2 - resized.Width / 2, bmpResulTImage.Height / 2 - resized.Height / 2);
				}
				return bmpResulTImage;
			}
		}

		public static Image CutHighQuality(Image image, int width, int height) {
			// Crops a centered region without resampling: 400x300 cut to 100x100 starts at (150,
			// 100); asking for 500 wide on a 400-wide image clamps the start to 0 and the width to
			// 400, so the result can be smaller than requested.
			Rectangle rect = new Rectangle(
				Math.Max(0, (int)Math.Floor((double)(image.Width / 2.0 - width / 2.0))),
				Math.Max(0, (int)Math.Floor((double)(image.Height / 2.0 - height / 2.0))),
				Math.Min(image.Width, width), Math.Min(image.Height, height)
			);
			using (Disposal d = new Disposal()) {
				// Clone needs a Bitmap, so any other Image is first copied into one registered
				// with the Disposal scope; d.Add returns the object it receives.
				Bitmap bitmapImage = (image as Bitmap) ?? d.Add(new Bitmap(image));
				return bitmapImage.Clone(rect, bitmapImage.PixelFormat);
			}
		}

		/// <summary>
		/// Stretches to exactly width by height on a transparent-cleared bitmap at the default
		/// resolution.
		/// </summary>
		public static Image RescaleHighQuality(Image image, int width, int height) {
			Bitmap newImage = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(newImage)) {
				g.Clear(Color.FromArgb(0,Color.White));
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
				return newImage;
			}
		}

		/// <summary>
		/// Only the stored resolution changes; the pixel size is still width by height.
		/// </summary>
		public static Image RescaleHighQuality(Image image, int width, int height, float dpiX, float dpiY) {
			Bitmap newImage = new Bitmap(width, height);
			newImage.SetResolution(dpiX, dpiY);
			using (Graphics g = Graphics.FromImage(newImage)) {
				g.Clear(Color.FromArgb(0, Color.White));
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
				return newImage;
			}
		}

		/// <summary>
		/// Both axes receive the same dpi value.
		/// </summary>
		public static Image RescaleHighQuality(Image image, int width, int height, int dpi) {
			Bitmap newImage = new Bitmap(width, height);
			newImage.SetResolution(dpi, dpi);
			using (Graphics g = Graphics.FromImage(newImage)) {
				g.Clear(Color.FromArgb(0, Color.White));
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
				return newImage;
			}
		}
		
		/// <summary>
		/// The input is not changed: this produces the same result as the dpiX/dpiY overload of
		/// RescaleHighQuality, a resized copy carrying the given resolution.
		/// </summary>
		public static Image SetResolution(Image image, int width, int height, float dpiX, float dpiY) {
			Bitmap newImage = new Bitmap(width, height);
			newImage.SetResolution(dpiX, dpiY);
			using (Graphics g = Graphics.FromImage(newImage)) {
				g.Clear(Color.FromArgb(0, Color.White));
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
				return newImage;
			}
		}

		/// <summary>
		/// Same fit and half-to-even rounding as RescaleProportional, drawn through
		/// RescaleHighQuality.
		/// </summary>
		public static Image RescaleProportionalHighQuality(Image image, int maxWidth, int maxHeight) {
			double wf = (double)maxWidth / image.Width;
			double hf = (double)maxHeight / image.Height;
			if (wf > hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			int resultW = (int)Math.Round(image.Width * wf + 0.5);
			int resultH = (int)Math.Round(image.Height * hf + 0.5);
			return RescaleHighQuality(image, resultW, resultH);
		}

		/// <summary>
		/// Same fit, with dpi passed through to the result.
		/// </summary>
		public static Image RescaleProportionalHighQuality(Image image, int maxWidth, int maxHeight, int dpi) {
			double wf = (double)maxWidth / image.Width;
			double hf = (double)maxHeight / image.Height;
			if (wf > hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			int resultW = (int)Math.Round(image.Width * wf + 0.5);
			int resultH = (int)Math.Round(image.Height * hf + 0.5);
			return RescaleHighQuality(image, resultW, resultH, dpi);
		}

		/// <summary>
		/// Covers width by height completely by taking the larger scale factor, so the image
		/// overflows one axis and is centered with the excess cut off. Example: 200x100 into
		/// 100x100 picks factor 1.0, so the copy is 200x100 (200.5 and 100.5 round to even); it is
		/// drawn at (-50, 0) with size 201x101, losing 50 pixels on each side.
		/// </summary>
		public static Image RescaleProportionalSmallest(Image image, int width, int height) {
			double wf = (double)width / image.Width;
			double hf = (double)height / image.Height;
			if (wf < hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			int resultW = (int)Math.Round(image.Width * wf + 0.5);
			int resultH = (int)Math.Round(image.Height * hf + 0.5);
			using (Image resized = Rescale(image, resultW, resultH)) {
				Bitmap bmpResulTImage = new Bitmap(width, height);

				using (Graphics gfx = Graphics.FromImage(bmpResulTImage)) {
					gfx.Clear(Color.FromArgb(0, Color.White));
					gfx.SmoothingMode = SmoothingMode.None;
					gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
					// The scaled copy only supplies the size; the original image is drawn,
					// stretched into a rectangle one pixel larger than that copy in each
					// dimension.
					gfx.DrawImage(image, new Rectangle(width / 2 - resized.Width / 2, height / 2 - resized.Height / 2, resized.Width + 1, resized.Height + 1));
				}
				return bmpResulTImage;
			}
		}

		/// <summary>
		/// Same cover-and-center placement as RescaleProportionalSmallest, drawn with high-quality
		/// smoothing.
		/// </summary>
		public static Image RescaleProportionalSmallestHighQuality(Image image, int width, int height) {
			double wf = (double)width / image.Width;
			double hf = (double)height / image.Height;
			if (wf < hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			int resultW = (int)Math.Round(image.Width * wf + 0.5);
			int resultH = (int)Math.Round(image.Height * hf + 0.5);
			using (Image resized = Rescale(image, resultW, resultH)) {
				Bitmap bmpResulTImage = new Bitmap(width, height);

				using (Graphics gfx = Graphics.FromImage(bmpResulTImage)) {
					gfx.Clear(Color.FromArgb(0, Color.White));
					gfx.SmoothingMode = SmoothingMode.HighQuality;
					gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
					gfx.DrawImage(image, new Rectangle(width / 2 - resized.Width / 2, height / 2 - resized.Height / 2, resized.Width + 1, resized.Height + 1));
				}
				return bmpResulTImage;
			}
		}

		/// <summary>
		/// Also stamps dpi on the output canvas.
		/// </summary>
		public static Image RescaleProportionalSmallestHighQuality(Image image, int width, int height, int dpi) {
			double wf = (double)width / image.Width;
			double hf = (double)height / image.Height;
			if (wf < hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			int resultW = (int)Math.Round(image.Width * wf + 0.5);
			int resultH = (int)Math.Round(image.Height * hf + 0.5);
			using (Image resized = Rescale(image, resultW, resultH)) {
				Bitmap bmpResulTImage = new Bitmap(width, height);
				bmpResulTImage.SetResolution(dpi, dpi);

				using (Graphics gfx = Graphics.FromImage(bmpResulTImage)) {
					gfx.Clear(Color.FromArgb(0, Color.White));
					gfx.SmoothingMode = SmoothingMode.HighQuality;
					gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
					gfx.DrawImage(image, new Rectangle(width / 2 - resized.Width / 2, height / 2 - resized.Height / 2, resized.Width + 1, resized.Height + 1));
				}
				return bmpResulTImage;
			}
		}

		public static Image Blur(Bitmap image, int blurSize) {
			// Passes the bitmap's full bounds as the rectangle.
			return Blur(image, new Rectangle(0, 0, image.Width, image.Height), blurSize);
		}

		/// <summary>
		/// The rectangle parameter is not used here. The blur covers the whole image.
		/// </summary>
		public static Image Blur(Bitmap image, Rectangle rectangle, int blurSize) {
			// The work is delegated to ImageProcessor: it receives the bitmap, applies a Gaussian
			// blur of blurSize, and its resulting image is returned.
			ImageProcessor imageProcessor = new ImageProcessor();
			imageProcessor.SetImage(image);
			imageProcessor.ApplyGaussianBlur(blurSize);
			// return the blurred bitmap
			return imageProcessor.GetImage();
		}

		/// <summary>
		/// Computes, without drawing, the size a baseWidth by baseHeight image would take when
		/// fitted inside maxWidth by maxHeight, writing it back through the ref arguments. Unlike
		/// the image fitters it rounds plainly: base 400x300 with limits 100x100 yields 100 and 75.
		/// </summary>
		public static void RescaleDimension(int baseWidth, int baseHeight, ref int maxWidth, ref int maxHeight) {
			double wf = (double)maxWidth / baseWidth;
			double hf = (double)maxHeight / baseHeight;
			if (wf > hf) {
				wf = hf;
			} else {
				hf = wf;
			}
			maxWidth = (int)Math.Round(baseWidth * wf);
			maxHeight = (int)Math.Round(baseHeight * hf);
		}

		/// <summary>
		/// Draws one edge of a shadow ring: a straight line at alpha, with its first and last
		/// shadowWidth pixels drawn as dots whose alpha ramps from minAlpha toward alpha. Equal X
		/// coordinates mean a vertical edge; anything else is treated as horizontal. The points are
		/// normalized first, so their order does not matter.
		/// </summary>
		private static void DrawShadowLine(Graphics g, Point p1, Point p2, int shadowWidth, int minAlpha, int maxAlpha, int alpha, Color shadowColor) {
			// The pen and every brush are registered with the Disposal scope that this using block
			// disposes.
			using (Disposal d = new Disposal()) {
				Pen pen = d.Add(new Pen(Color.FromArgb(alpha, shadowColor)));

				Point topMostPoint = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
				Point bottomMostPoint = new Point(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));

				if (topMostPoint.X == bottomMostPoint.X) {
					for (int i = 0; i < shadowWidth; i++) {
						// Integer division makes the step coarse: alpha 35, minAlpha 10 and
						// shadowWidth 5 give a step of 5, so i = 0 to 4 yields 15, 20, 25, 30 and
						// 35.
						g.FillRectangle(d.Add(new SolidBrush(Color.FromArgb(Math.Max(0, (alpha - minAlpha) / shadowWidth * (i + 1)) + minAlpha, shadowColor))), new Rectangle(topMostPoint.X, topMostPoint.Y + i, 1, 1));
						g.FillRectangle(d.Add(new SolidBrush(Color.FromArgb(Math.Max(0, (alpha - minAlpha) / shadowWidth * (i + 1)) + minAlpha, shadowColor))), new Rectangle(topMostPoint.X, bottomMostPoint.Y - i, 1, 1));
					}
					// The solid part is inset by shadowWidth at both ends, leaving the ramped dots
					// at the ends.
					g.DrawLine(pen, topMostPoint.X, topMostPoint.Y + shadowWidth, bottomMostPoint.X, bottomMostPoint.Y - shadowWidth);
				} else {
					for (int i = 0; i < shadowWidth; i++) {
						g.FillRectangle(d.Add(new SolidBrush(Color.FromArgb(Math.Max(0, (alpha - minAlpha) / shadowWidth * (i + 1)) + minAlpha, shadowColor))), new Rectangle(topMostPoint.X + i, topMostPoint.Y, 1, 1));
						g.FillRectangle(d.Add(new SolidBrush(Color.FromArgb(Math.Max(0, (alpha - minAlpha) / shadowWidth * (i + 1)) + minAlpha, shadowColor))), new Rectangle(bottomMostPoint.X - i, topMostPoint.Y, 1, 1));
					}
					g.DrawLine(pen, topMostPoint.X + shadowWidth, topMostPoint.Y, bottomMostPoint.X - shadowWidth, bottomMostPoint.Y);
				}
			}
		}

		/// <summary>
		/// Draws shadowWidth nested one-pixel rings, each one pixel inside the last, with alpha
		/// rising inward from minAlpha. With the defaults 60 and 10 and shadowWidth 5 the step is
		/// 10, giving 10, 20, 30, 40 and 50; with shadowWidth 3 the integer step is 16, giving 10,
		/// 26 and 42.
		/// </summary>
		public static void DrawShadowRectangle(Graphics g, Rectangle rect, int shadowWidth, Color shadowColor, int maxAlpha = 60, int minAlpha = 10) {
			for (int i = 0; i<shadowWidth; i++) {
				int alpha = Math.Max(0, (maxAlpha - minAlpha) / shadowWidth * i) + minAlpha;
				DrawShadowLine(g, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), shadowWidth, minAlpha, maxAlpha, alpha, shadowColor);
				// The right, bottom and left edges start one pixel past the end of the previous
				// edge, and the left edge also stops one short, so each corner pixel is drawn by
				// only one edge.
				DrawShadowLine(g, new Point(rect.Right, rect.Top + 1), new Point(rect.Right, rect.Bottom), shadowWidth, minAlpha, maxAlpha, alpha, shadowColor);
				DrawShadowLine(g, new Point(rect.Right - 1, rect.Bottom), new Point(rect.Left, rect.Bottom), shadowWidth, minAlpha, maxAlpha, alpha, shadowColor);
				DrawShadowLine(g, new Point(rect.Left, rect.Bottom - 1), new Point(rect.Left, rect.Top + 1), shadowWidth, minAlpha, maxAlpha, alpha, shadowColor);
				// rect is a copy of the caller's value, so shrinking it only moves the next ring
				// inward.
				rect.Height = rect.Height - 2;
				rect.Width -= 2;
				rect.X += 1;
				rect.Y += 1;
			}
		}

		/// <summary>
		/// The shadow text is drawn nine times at offsets 0 to 2 in each direction, and the main
		/// text goes at (x+1, y+1), the middle of that 3x3 block, so the shadow shows as a
		/// one-pixel outline on every side.
		/// </summary>
		public static void DrawEffectString(Graphics g, string s, Font font, Brush brush, Brush shadowBrush, int x, int y) {
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					g.DrawString(s, font, shadowBrush, x + i, y + j);
				}
			}
			g.DrawString(s, font, brush, x+1, y+1);
		}

		public static Image CreateRoundedImage(Image StartImage, int CornerRadius, Color BackgroundColor) {
			// AddArc takes the size of the ellipse's bounding box, so doubling turns the radius
			// into the arc diameter.
			CornerRadius *= 2;
			Bitmap RoundedImage = new Bitmap(StartImage.Width, StartImage.Height);
			try {
				using (Graphics g = Graphics.FromImage(RoundedImage)) {
					g.Clear(BackgroundColor);

					g.SmoothingMode = SmoothingMode.AntiAlias;
					// A TextureBrush tiles the source from the origin, so each pixel lands where
					// it was; corners outside the path keep BackgroundColor.
					using (Brush brush = new TextureBrush(StartImage)) {
						using (GraphicsPath gp = new GraphicsPath()) {
							// The four quarter arcs run clockwise from the top-left; the path
							// joins them with straight edges, and FillPath closes the shape.
							gp.AddArc(0, 0, CornerRadius, CornerRadius, 180, 90);
							gp.AddArc(0 + RoundedImage.Width - CornerRadius, 0, CornerRadius, CornerRadius, 270, 90);
							gp.AddArc(0 + RoundedImage.Width - CornerRadius, 0 + RoundedImage.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
							gp.AddArc(0, 0 + RoundedImage.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
							g.FillPath(brush, gp);
						}
					}
				}
			} catch {
				// The caller never receives the half-built bitmap on failure, so it is disposed
				// before rethrowing.
				RoundedImage.Dispose();
				throw;
			}
			return RoundedImage;
		}


		/// <summary>
		/// Converts the bitmap to gray in place. Locking as Format32bppArgb gives a fixed four-byte
		/// BGRA layout whatever the stored format, and the finally block unlocks the bits even if
		/// the loop throws.
		/// </summary>
		public static unsafe void MakeGrayscaleFast(Bitmap image) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}

			#region Lock bitmap data

			BitmapData imageData = image.LockBits(
				new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb
			);
			#endregion

			try {
				byte* imagePointer = (byte*)imageData.Scan0;
				for (int y = 0; y < imageData.Height; y++) {
					for (int x = 0; x < imageData.Width; x++) {
						// PixelFormat.Format32bppArgb means that every color is described with four bytes.
						// First byte (at index zero) holds blue value, second one - green value, third one - red value,
						// and fourth one - alpha.

						byte gray = (byte)(0.299 * imagePointer[2] + 0.587 * imagePointer[1] + 0.114 * imagePointer[0]);

						// All three color bytes get the same weighted value, leaving alpha
						// untouched; the weights sum to 1, so the result stays within 0 to 255,
						// and pure red 255 gives 76.
						imagePointer[0] = imagePointer[1] = imagePointer[2] = gray;

						imagePointer += 4;
					}

					// All image scanlines are padded to be a multiple of 4 bytes length. Need to skip padded bytes
					imagePointer += imageData.Stride - imageData.Width * 4;
				}
			}
			#region Unlock bitmap data
			finally {
				image.UnlockBits(imageData);
			}
			#endregion
		}



		/// <summary>
		/// Replaces every pixel's color with the given one while keeping each pixel's own alpha,
		/// leaving a one-color silhouette in place; color.A is not used.
		/// </summary>
		public static unsafe void MakeColorFast(Bitmap image, Color color) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}

			#region Lock bitmap data

			BitmapData imageData = image.LockBits(
				new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb
			);
			#endregion

			try {
				byte* imagePointer = (byte*)imageData.Scan0;
				for (int y = 0; y < imageData.Height; y++) {
					for (int x = 0; x < imageData.Width; x++) {
						// PixelFormat.Format32bppArgb means that every color is described with four bytes.
						// First byte (at index zero) holds blue value, second one - green value, third one - red value,
						// and fourth one - alpha.

						imagePointer[0] = color.B;
						imagePointer[1] = color.G;
						imagePointer[2] = color.R;

						imagePointer += 4;
					}

					// All image scanlines are padded to be a multiple of 4 bytes length. Need to skip padded bytes
					imagePointer += imageData.Stride - imageData.Width * 4;
				}
			}
			#region Unlock bitmap data
			finally {
				image.UnlockBits(imageData);
			}
			#endregion
		}

		/// <summary>
		/// Gives image a new alpha channel taken from mask, then returns a new bitmap with image
		/// drawn and overlay drawn on top of it. maskByte picks the mask byte in BGRA order: the
		/// default 3 copies the mask's alpha, and 0 to 2 copy blue, green or red. The input image
		/// keeps its new alpha afterwards.
		/// </summary>
		public static unsafe Bitmap MakeMasked(Bitmap image, Bitmap mask, Bitmap overlay, int maskByte = 3) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}

			#region Lock bitmap data

			// Rescaling the mask and the optional overlay to the image's pixel size and DPI makes
			// their pixels line up one to one with the image.
			Bitmap newMask = RescaleHighQuality(mask, image.Width, image.Height, image.HorizontalResolution, image.VerticalResolution) as Bitmap;
			Bitmap newOverlay = (overlay != null) ? (RescaleHighQuality(overlay, image.Width, image.Height, image.HorizontalResolution, image.VerticalResolution) as Bitmap) : null;

			BitmapData imageData = image.LockBits(
				new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb
			);
			BitmapData maskData = newMask.LockBits(
				new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb
			);
			#endregion
			

			try {
				byte* imagePointer = (byte*)imageData.Scan0;
				byte* maskPointer = (byte*)maskData.Scan0;
				for (int y = 0; y < imageData.Height; y++) {
					for (int x = 0; x < imageData.Width; x++) {
						// PixelFormat.Format32bppArgb means that every color is described with four bytes.
						// First byte (at index zero) holds blue value, second one - green value, third one - red value,
						// and fourth one - alpha.

						imagePointer[3] = maskPointer[maskByte];
						

						imagePointer += 4;
						maskPointer += 4;
					}

					// All image scanlines are padded to be a multiple of 4 bytes length. Need to skip padded bytes
					imagePointer += imageData.Stride - imageData.Width * 4;
					maskPointer += maskData.Stride - maskData.Width * 4;
				}
			}
			#region Unlock bitmap data
			finally {
				image.UnlockBits(imageData);
			}
			#endregion

			newMask.Dispose();
			// Merge Bitmap with overlay
			Bitmap merged = new Bitmap(image.Width, image.Height);
			// With the source DPI matched, DrawImage at a point places the image and the overlay
			// at one pixel per pixel.
			merged.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			using (Graphics g = Graphics.FromImage(merged)) {
				g.DrawImage(image, 0, 0);
				if (newOverlay != null)
					g.DrawImage(newOverlay, 0, 0);
			}
			if (newOverlay != null)
				newOverlay.Dispose();
			return merged;

		}

		/// <summary>
		/// Per-pixel grayscale into a new bitmap, leaving the original unchanged and copying alpha.
		/// The gray value is multiplied by r, g and b to tint it; each product must stay within 0
		/// to 255 or Color.FromArgb throws, so gray 200 with r = 1.5 gives 300 and fails.
		/// </summary>
		public static Bitmap MakeGrayscale(Bitmap original, double r = 1.0,double g = 1.0,double b = 1.0) {
			//create a blank bitmap the same size as original
			Bitmap newBitmap = new Bitmap(original.Width, original.Height);

			for (int i = 0; i < original.Width; i++) {
				for (int j = 0; j < original.Height; j++) {
					Color pixel = original.GetPixel(i, j);
					int gray = (int)((pixel.R * 00.3) + (pixel.G * 0.59) + (pixel.B * 0.11));
					Color newPixel = Color.FromArgb(pixel.A,(int)(gray*r), (int)(gray * g), (int)(gray * b));
					newBitmap.SetPixel(i, j, newPixel);
				}
			}
			return newBitmap;
		}

		/// <summary>
		/// Builds a rounded-rectangle path from four edges and four quarter arcs of diameter radius
		/// * 2, fills it only when brush is non-null, then outlines it with p.
		/// </summary>
		public static void DrawRoundRect(Graphics g, Pen p, Brush brush, float x, float y,
		   float width, float height, float radius) {
			using (GraphicsPath gp = new GraphicsPath()) {
				gp.AddLine(x + radius, y, x + width - (radius * 2), y);
				gp.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90);
				gp.AddLine(x + width, y + radius, x + width, y + height - (radius * 2));
				gp.AddArc(x + width - (radius * 2), y + height - (radius * 2),
				   radius * 2, radius * 2, 0, 90);
				gp.AddLine(x + width - (radius * 2), y + height, x + radius, y + height);
				gp.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
				gp.AddLine(x, y + height - (radius * 2), x, y + radius);
				gp.AddArc(x, y, radius * 2, radius * 2, 180, 90);
				// Closing the figure makes the outline join back to its starting point at the
				// top-left.
				gp.CloseFigure();
				if (brush != null) {
					g.FillPath(brush, gp);
				}
				g.DrawPath(p, gp);
			}
		}

		/// <summary>
		/// Returns a new path in which each figure of path is shrunk to 90% about the center of its
		/// own bounding box, with the figures kept separate. A PathTypes value of 0 marks a start
		/// point, so the points collected so far are flushed as one figure whenever a new start
		/// appears.
		/// </summary>
		public static GraphicsPath MakeShadowPath(GraphicsPath path) {

			// declare a couple of arrays to case the data from the original GraphicsPath
			PointF[] PathPts = path.PathPoints;
			byte[] PathTypes = path.PathTypes;

			// create the containers for the new data
			List<PointF> NewPathPts = new List<PointF>();
			List<byte> NewPathTypes = new List<byte>();

			// create the final GraphicsPath object
			GraphicsPath NewGP = new GraphicsPath();


			for (int i = 0; i < PathPts.Length; i++) {
				// the GraphicsPath.CloseFigure() method adds a PointF object with value 0, 0 at the end
				// of the figure.  If you don't do something with these points, the shadow will have a strait
				// line from the figure origin to 0, 0.
				if (PathTypes[i] == 0 && NewPathPts.Count > 0) {
					// we have come to the end of the current figure.  Time to do the transform.
					GraphicsPath CurPath = new GraphicsPath(NewPathPts.ToArray(), NewPathTypes.ToArray());
					// CurPath has no 0, 0 point.
					Matrix Mat = new Matrix();

					RectangleF RecBounds = CurPath.GetBounds();

					// Going to perform two transformations.  The first centers CurPath to the origin.  The second scales
					// it down and moves it to where we want it to be.

					Mat.Translate(-(RecBounds.X + RecBounds.Width / 2), -(RecBounds.Y + RecBounds.Height / 2), MatrixOrder.Append);
					Mat.Scale(0.9f, 0.9f, MatrixOrder.Append);
					Mat.Translate(RecBounds.X + RecBounds.Width / 2, RecBounds.Y + RecBounds.Height / 2, MatrixOrder.Append);

					CurPath.Transform(Mat);

					// CurPath transfromed must be added to the final GraphicsPath object
					NewGP.AddPath(CurPath, false);
					NewPathPts.Clear();
					NewPathTypes.Clear();
				}
				NewPathPts.Add(PathPts[i]);
				NewPathTypes.Add(PathTypes[i]);

			}
			// do one last check to make sure there are no Points lingering around
			if (NewPathPts.Count > 0) {
				// The last figure has no later start point to trigger a flush, so it is
				// transformed here with the same three steps.
				GraphicsPath CurPath = new GraphicsPath(NewPathPts.ToArray(), NewPathTypes.ToArray());

				Matrix Mat = new Matrix();
				RectangleF RecBounds = CurPath.GetBounds();

				Mat.Translate(-(RecBounds.X + RecBounds.Width / 2), -(RecBounds.Y + RecBounds.Height / 2), MatrixOrder.Append);
				Mat.Scale(0.9f, 0.9f, MatrixOrder.Append);
				Mat.Translate(RecBounds.X + RecBounds.Width / 2, RecBounds.Y + RecBounds.Height / 2, MatrixOrder.Append);

				CurPath.Transform(Mat);
				NewGP.AddPath(CurPath, false);
				NewPathPts.Clear();
				NewPathTypes.Clear();
			}

			return NewGP;

		}

	}
}
