using System;

namespace cs_net_lib
{
    /// <summary>
    /// Comparisons of doubles within one small tolerance, so that values that differ only by
    /// rounding count as equal.
    /// </summary>
    public static class Compare
    {
        public const double Tolerance = 0.001;

        public static bool EQ(double a, double b) { return Math.Abs(a - b) < Tolerance; }
        public static bool NE(double a, double b) { return !EQ(a, b); }
        public static bool GT(double a, double b) { return a - b >= Tolerance; }
        public static bool LT(double a, double b) { return b - a >= Tolerance; }
        public static bool GE(double a, double b) { return !LT(a, b); }
        public static bool LE(double a, double b) { return !GT(a, b); }
        public static bool ZR(double a) { return EQ(a, 0); }
        public static bool NZ(double a) { return !ZR(a); }
    }
}
