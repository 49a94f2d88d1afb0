namespace SELTARIX.Library.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Row i of the result holds the elements [i, 0..] of the two-dimensional array.
        /// </summary>
        public static T[][] ToJaggedArray<T>(this T[,] array)
        {
            int rows = array.GetLength(0), cols = array.GetLength(1);
            T[][] result = new T[rows][];
            for (int i = 0; i < rows; i++)
            {
                result[i] = new T[cols];
                for (int j = 0; j < cols; j++)
                    result[i][j] = array[i, j];
            }
            return result;
        }
    }
}
