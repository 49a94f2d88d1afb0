/*
 * Shadows System.Double inside this namespace with helpers that parse comma or dot decimals in a
 * fixed culture, compare doubles within a tolerance and round prices to fixed cent endings. That
 * is why calls here are written System.Convert, and why Double.Equals resolves to this class.
 */
using System;
using System.Globalization;

namespace SELTARIX.Library {

    public static class Double {

        public static double Parse(string value) {
            // Null becomes an empty string, which still fails to parse. "1,5" gives 1.5, but
            // "1.234,5" turns into "1.234.5" and throws.
            return System.Convert.ToDouble((value ?? String.Empty).Replace(",", "."), new CultureInfo("en-us"));
        }

        public static bool Equals(double d1, double d2, double epsilon = 0.00001) {
            return Math.Abs(d1 - d2) < epsilon;
        }

        public static bool IsZero(double d, double epsilon = 0.00001) {
            return Double.Equals(d, 0, epsilon);
        }

        public static bool GreaterEqual(double d1, double d2, double epsilon = 0.01) {
            return d1 > d2 || Math.Abs(System.Convert.ToDouble(d1) - System.Convert.ToDouble(d2)) < epsilon;
        }

        public static bool LessEqual(double d1, double d2, double epsilon = 0.01) {
            return d1 < d2 || Math.Abs(System.Convert.ToDouble(d1) - System.Convert.ToDouble(d2)) < epsilon;
        }

        public static bool IsNotZero(double d, double epsilon = 0.00001) {
            return ! IsZero(d, epsilon);
        }

        public static double RoundCommercial(double d) {
            int i = (int)Math.Round(Math.Round(d, 2) * 100);
            // Cents 0–9 drop to .00, 10–44 rise to .45, 45–94 rise to .95, and 95–99 stay as they
            // are: 12.05 → 12.00, 12.34 → 12.45, 12.50 → 12.95.
            int ceils = i % 100;
            int trunc = i / 100;
            if (ceils < 10) {
                ceils = 0;
            } else if (ceils < 45) {
                ceils = 45;
            } else if (ceils < 95) {
                ceils = 95;
            }
            return (double)((double)trunc * 100.0 + ceils) / 100;
        }

        public static double RoundCommercial05(double d) {
            // little less rounding than with RoundCommercial
            return (double)Math.Round(d * 20) / 20;
        }

        public static double SurchargePercent(double d, double p) {
            return d / 100.0 * (100 + p);
        }

        public static Nullable<double> RoundCommercial(Nullable<double> d) {
            if (d == null) return null;

            return RoundCommercial((double)d); 
        }
    }
}
