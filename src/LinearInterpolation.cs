/*
 * Resamples a series of (X, Y) samples at an arbitrary X. Interpolate blends the nearest sample
 * with the neighbor on the other side of the requested X, while Round returns the nearest sample's
 * Y unchanged. Both find the nearest sample with Divide, which rounds a ratio to the closest
 * integer. Both return a NaN value when the list is too short or the position falls outside it.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public static class LinearInterpolation
    {
        public static IQualifiedDouble Interpolate(double time, IList<Sample<IQualifiedDouble, IQualifiedDouble>> values)
        {
            // Fewer than two samples, or a time before the first X or after the last X, gives NaN;
            // the comparisons use only each X's Value.
            if ((Typesafe.ThrowForNull(values)).Count < 2 || LessThan(time, values[0].X) || GreaterThan(time, values[values.Count - 1].X))
            {
                return NaN();
            }
            double elapsed = time - values[0].X.Value;
            // The spacing of the first two samples stands for the spacing of the whole list, so
            // the index is the nearest sample only on an even grid; e.g. X = 0, 1, 2 and time 1.25
            // give index 1.
            double step = values.Count > 1 ? values[1].X.Value - values[0].X.Value : 0.0;
            int index = Divide(elapsed, step);
            if (index < 0 || index >= values.Count)
            {
                return NaN();
            }
            Sample<IQualifiedDouble, IQualifiedDouble> pre = values[index];
            // The second point is the neighbor on the other side of time: the next sample at the
            // start, the previous one at the end, and otherwise whichever side time lies on.
            if (index == 0)
            {
                ++index;
            }
            else if (index == values.Count - 1)
            {
                 --index;
            }
            else
            {
                index = pre.X.Value < time ? ++index : --index;
            }
            Sample<IQualifiedDouble, IQualifiedDouble> post = values[index];
            IQualifiedDouble interpolated = Typesafe.Clone(pre.Y);
            // The weighted blend gives the right value whether post lies before or after pre; with
            // Y = 10, 20, 30 the example above gives (0.25·30 + 0.75·20) / 1 = 22.5. If post has a
            // NaN coordinate, pre's Y value is returned unchanged.
            if (!IsNaN(post)) { interpolated.Value = ((time - pre.X.Value) * post.Y.Value + (post.X.Value - time) * pre.Y.Value) / (post.X.Value - pre.X.Value); }
            return interpolated;
        }

        /// <summary>
        /// Nearest-sample lookup on a grid of the given interval, starting at the first X; it
        /// returns the sample's own Y object rather than a copy, and NaN for an empty list or an
        /// index outside it.
        /// </summary>
        public static IQualifiedDouble Round(double time, double interval, IList<Sample<IQualifiedDouble, IQualifiedDouble>> values)
        {
            if ((Typesafe.ThrowForNull(values)).Count < 1)
            {
                return NaN();
            }
            double elapsed = time - values[0].X.Value;
            int index = Divide(elapsed, interval);
            return index >= 0 && index < values.Count ? values[index].Y : NaN();
        }

        /// <summary>
        /// Rounds the ratio to the nearest integer, then adds one when the next integer is at least
        /// as close, so exact halves go up for a positive denominator: 2.5 gives 3 and -3.5 gives
        /// -3.
        /// </summary>
        public static int Divide(double numerator, double denominator)
        {
            int quotient = (int)Math.Round(numerator / denominator);
            quotient += Math.Abs(quotient * denominator - numerator) < Math.Abs((quotient + 1) * denominator - numerator) ? 0 : 1;
            return quotient;
        }

        /// <summary>
        /// Point number index out of division equal steps from start to stop: index 0 gives start,
        /// index equal to division gives stop, and index 1 of 4 from 0 to 10 gives 2.5.
        /// </summary>
        public static double Interpolate(int index, double start, double stop, int division)
        {
            return ((division - index) * start + index * stop) / division;
        }

        // SUPPORT

        private static bool LessThan(double value, IQualifiedDouble rhs)
        {
            IQualifiedDouble lhs = Typesafe.Clone(rhs);
            lhs.Value = value;
            return lhs.Value < rhs.Value;
        }

        private static bool GreaterThan(double value, IQualifiedDouble rhs)
        {
            IQualifiedDouble lhs = Typesafe.Clone(rhs);
            lhs.Value = value;
            return lhs.Value > rhs.Value;
        }

        private static bool IsNaN(Sample<IQualifiedDouble, IQualifiedDouble> sample)
        {
            return IsNaN(sample.Y) || IsNaN(sample.X);
        }

        private static bool IsNaN(IQualifiedDouble value)
        {
            return Double.IsNaN(value.Value);
        }

        /// <summary>
        /// A new instance is made on each call, so a caller may alter the returned value without
        /// affecting later results.
        /// </summary>
        private static IQualifiedDouble NaN()
        {
            return new FullScaleQualifiedDouble(Double.NaN);
        }
    }
}
