// Stand-in for the instrument layer's LinearSeries: the points of a linear sweep.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public static class LinearSeries
    {
        /// <summary>
        /// Point index (0-based) of count points from start to stop; start when count is 1 or less.
        /// </summary>
        public static double Sample(double start, double stop, int count, int index)
        {
            return count <= 1 ? start : start + (stop - start) * index / (count - 1);
        }
    }
}
