/*
 * Widens empty or unusable axis ranges so that each axis can be drawn on its scale. Adjust passes
 * the X ends and then the Y ends to AdjustFor, which picks the linear or log rule from that axis's
 * ScopeScale and edits the two ends in place. After each pass the range is rebuilt from the edited
 * ends, keeping the other axis's ends as they were.
 */
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ScopeRanging
    {
        public Range<double, double> Adjust(Range<double, double> range, Sample<ScopeScale, ScopeScale> scale)
        {
            double xmin = range.Minimum.X, xmax = range.Maximum.X; AdjustFor(scale.X, ref xmin, ref xmax); range =
            new Range<double, double>(new Sample<double, double>(xmin, range.Minimum.Y), new Sample<double, double>(xmax, range.Maximum.Y));
            double ymin = range.Minimum.Y, ymax = range.Maximum.Y; AdjustFor(scale.Y, ref ymin, ref ymax); range =
            new Range<double, double>(new Sample<double, double>(range.Minimum.X, ymin), new Sample<double, double>(range.Maximum.X, ymax));
            return range;
        }

        /// <summary>
        /// Scale values other than Linear and Log leave the ends untouched; the return values of
        /// the helpers are ignored here.
        /// </summary>
        private static void AdjustFor(ScopeScale scale, ref double a, ref double b)
        {
            switch (scale)
            {
                case ScopeScale.Linear: AdjustForLinearScaling(ref a, ref b); break;
                case ScopeScale.Log: AdjustForLogScaling(ref a, ref b); break;
            }
        }

        private static double AdjustForLinearScaling(ref double a, ref double b)
        {
            // Only an empty range is changed: 0..0 becomes -1..1, and a..a becomes -|a|..|a|.
            int sgnba = Math.Sign(b - a); if (sgnba == 0)
            {
                int sgnab = Math.Sign(a + b);
                return sgnab == 0 ? a = -1.0 * (b = LinearScalingFallback.Maximum) : a = -1.0 * (b = Math.Abs(a));
            }
            // NaN only marks that nothing changed, and AdjustFor discards it.
            return Double.NaN;
        }

        private static double AdjustForLogScaling(ref double a, ref double b)
        {
            // The sign of a*b sorts the cases: 0 when an end is zero, -1 when the ends lie on
            // opposite sides of zero, and 1 when both ends share a sign.
            int sgnab = Math.Sign(a * b);
            switch (sgnab)
            {
                case 0:
                    {
                        int sgn0ab = Math.Sign(a + b);
                        if (sgn0ab == 0)
                        {
                            // When both ends are zero the range becomes 0.001..1.
                            return a = (b = LogScalingFallback.Maximum) / LogScalingFallback.RangingRatio;
                        }
                        int sgn00a = Math.Sign(a);
                        // A single zero end is replaced by the other end divided by the ratio,
                        // e.g. 0..5 becomes 0.005..5 and -5..0 becomes -5..-0.005.
                        return sgn00a == 0 ? a = b / LogScalingFallback.RangingRatio : b = a / LogScalingFallback.RangingRatio;
                    }
                case -1:
                    // Across zero the end with the larger magnitude is kept and the other end
                    // moves to its side, e.g. -2..5 becomes 0.005..5 and -5..2 becomes -5..-0.005;
                    // when the magnitudes are equal, b is kept.
                    return Math.Abs(a) > Math.Abs(b) ? b = a / LogScalingFallback.RangingRatio : a = b / LogScalingFallback.RangingRatio;
                default:
                    {
                        int sgnba = Math.Sign(b - a);
                        if (sgnba == 0)
                        {
                            // Equal nonzero ends are spread apart by the same ratio toward zero,
                            // e.g. 2..2 becomes 0.002..2 and -2..-2 becomes -2..-0.002.
                            return a < 0 ? b = a / LogScalingFallback.RangingRatio : a = b / LogScalingFallback.RangingRatio;
                        }
                        // Distinct ends of the same sign are left as they are.
                        return Double.NaN;
                    }
            }
        }

        public class LinearScalingFallback
        {
            public const double Maximum = 1.0;
        }

        public class LogScalingFallback
        {
            public const double Maximum = 1.0;
            /// <summary>
            /// Each log fallback puts the moved end this factor, three decades, nearer to zero than
            /// the kept end.
            /// </summary>
            public const double RangingRatio = 1000.0;
        }
    }
}
