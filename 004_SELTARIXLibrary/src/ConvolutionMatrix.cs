/*
 * Holds a square grid of double weights with a factor and an offset; the constructor sets its size
 * and SetAll fills every cell with one value.
 */
using System.Drawing.Imaging;

namespace SELTARIX.Library {
	public class ConvolutionMatrix {
		public double[,] Matrix;
		public int MatrixSize = 3;
		public double Factor = 1;
		public double Offset = 1;
		public ConvolutionMatrix(int size) {
			MatrixSize = size;
			Matrix = new double[size, size];

		}
		public void SetAll(double value) {
			for (int x = 0; x < MatrixSize; x++) {
				for (int y = 0; y < MatrixSize; y++) {
					Matrix[x, y] = value;
				}
			}


		}


	}
}
