/*
 * Holds one bitmap and replaces it with a filtered copy. ApplyGaussianBlur builds a normalized
 * square kernel and hands it to apply, which convolves all four bytes of each pixel, alpha
 * included, and clamps reads at the border.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SELTARIX.Library
{
    /// <summary>
    /// Filters a bitmap with a ConvolutionMatrix; each result channel is the weighted sum / Factor + Offset.
    /// </summary>
    public class ImageProcessor
    {
        protected Bitmap image;

        /// <summary>
        /// Keeps the reference as given; apply never writes into this bitmap but swaps in a new
        /// one.
        /// </summary>
        public void SetImage(Bitmap image)
        {
            this.image = image;
        }

        public Bitmap GetImage()
        {
            return image;
        }

        /// <summary>
        /// Gaussian blur reaching radius pixels (three standard deviations) around each pixel.
        /// </summary>
        public void ApplyGaussianBlur(double radius)
        {
            // Example: radius 2.5 gives r 3, a 7x7 kernel and sigma 2.5/3. A radius of 0 or below
            // still gives a 3x3 kernel with sigma 1/3.
            int r = Math.Max(1, (int)Math.Ceiling(radius));
            double sigma = Math.Max(radius, 1) / 3;
            ConvolutionMatrix m = new ConvolutionMatrix(2 * r + 1);
            double sum = 0;
            for (int x = 0; x < m.MatrixSize; x++)
                for (int y = 0; y < m.MatrixSize; y++)
                    sum += m.Matrix[x, y] = Math.Exp(-((x - r) * (x - r) + (y - r) * (y - r)) / (2 * sigma * sigma));
            // Factor is the sum of all weights, so apply's division makes the weights add up to 1
            // and flat areas keep their values.
            m.Factor = sum;
            m.Offset = 0;
            apply(m);
        }

        protected void apply(ConvolutionMatrix m)
        {
            int w = image.Width, h = image.Height, r = m.MatrixSize / 2;
            // Drawing into a new 32bppArgb bitmap turns any source format into the 4-byte layout
            // that the loop indexes.
            Bitmap result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(image, 0, 0, w, h);
            Rectangle all = new Rectangle(0, 0, w, h);
            BitmapData data = result.LockBits(all, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte[] src = new byte[data.Stride * h], dst = new byte[src.Length];
            Marshal.Copy(data.Scan0, src, 0, src.Length);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < 4; c++)
                    {
                        double v = 0;
                        for (int i = -r; i <= r; i++)
                            for (int j = -r; j <= r; j++)
                            {
                                // Offsets past an edge are clamped to the nearest edge pixel, so
                                // border pixels are repeated outward.
                                int sx = Math.Min(w - 1, Math.Max(0, x + i)), sy = Math.Min(h - 1, Math.Max(0, y + j));
                                // The first matrix index follows x and the second follows y.
                                // Values are read only from src, so a result never feeds a later
                                // pixel.
                                v += m.Matrix[i + r, j + r] * src[sy * data.Stride + sx * 4 + c];
                            }
                        // The value is rounded and clipped to 0..255; for example, -3.2 becomes 0
                        // and 255.6 becomes 255.
                        dst[y * data.Stride + x * 4 + c] = (byte)Math.Min(255, Math.Max(0, Math.Round(v / m.Factor + m.Offset)));
                    }
            Marshal.Copy(dst, 0, data.Scan0, dst.Length);
            result.UnlockBits(data);
            image = result;
        }
    }
}
