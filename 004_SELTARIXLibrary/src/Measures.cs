namespace SELTARIX.Library
{
    /// <summary>
    /// Units of the lengths the program measures.
    /// </summary>
    public static class Measures
    {
        /// <summary>
        /// The unit text shown after a length held in millimetres.
        /// </summary>
        public static string MeasureMmStr()
        {
            return "mm";
        }
    }
}
