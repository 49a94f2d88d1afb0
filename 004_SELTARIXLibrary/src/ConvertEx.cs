/*
 * Parses a comma-decimal number by swapping each comma for the current thread culture's decimal
 * separator, then converting with that same culture.
 */
using System.Threading;

namespace SELTARIX.Library {

    public static class ConvertEx {

        public static double ToDoubleFromDeDE(string s) {
            return System.Convert.ToDouble(s.Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
        }

    }

}
