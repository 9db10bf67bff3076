/*
 * Recomputes a segment's start and end values from a magnitude or a pair of bounds while keeping
 * the segment's sign or direction.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class DirectionalSegmentMapping
    {
        public const double UnipolarRatio = 1e4;

        /// <summary>
        /// Opposite signs map to ±absolute: -1 and 2 with absolute 5 give -5 and 5. Otherwise the
        /// larger end becomes ±5 and the smaller becomes it divided by UnipolarRatio. So 0 and 3
        /// give 5e-4 and 5, and 3 and 1 give 5 and 5e-4. Equal magnitudes, including 0 and 0, give
        /// -5 and 5.
        /// </summary>
        public static void Map(double absolute, ref double initial, ref double terminal)
        {
            absolute = Math.Abs(absolute);
            if (initial * terminal < 0) Copy(Math.Sign(initial) * absolute, Math.Sign(terminal) * absolute, ref initial, ref terminal);
            else if (Math.Abs(initial) < Math.Abs(terminal)) Copy(((terminal = Math.Sign(terminal) * absolute) / UnipolarRatio), terminal, ref initial, ref terminal);
            else if (Math.Abs(initial) > Math.Abs(terminal)) Copy((initial = Math.Sign(initial) * absolute), (initial / UnipolarRatio), ref initial, ref terminal);
            else Copy(-absolute, absolute, ref initial, ref terminal);
        }

        /// <summary>
        /// The new values keep the old direction. For example, a=1 and b=4 give 1 and 4 if initial
        /// was at most terminal, otherwise 4 and 1.
        /// </summary>
        public static void Map(double a, double b, ref double initial, ref double terminal)
        {
            if (initial <= terminal) Copy(Math.Min(a, b), Math.Max(a, b), ref initial, ref terminal);
            else Copy(Math.Max(a, b), Math.Min(a, b), ref initial, ref terminal);
        }

        private static void Copy(double p, double q, ref double s, ref double t)
        {
            s = p;
            t = q;
        }
    }
}
