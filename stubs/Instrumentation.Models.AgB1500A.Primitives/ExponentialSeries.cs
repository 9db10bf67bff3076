// Stand-in for the instrument layer's ExponentialSeries: the points of a log sweep.
using System;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public static class ExponentialSeries
    {
        /// <summary>
        /// Point index (0-based) of count points from start to stop in equal ratios (start and stop
        /// of one sign); start when count is 1 or less.
        /// </summary>
        public static double Sample(double start, double stop, int count, int index)
        {
            return count <= 1 ? start : start * Math.Pow(stop / start, (double)index / (count - 1));
        }
    }
}
