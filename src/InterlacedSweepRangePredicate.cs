namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using SIM = Agilent.B1500.Instrumentation.Models;

    public abstract class InterlacedSweepRangePredicate
    {
        // Get a resampled value.
        protected abstract double Sample(double start, double stop, int count, int index);

        // Ctor 
        protected InterlacedSweepRangePredicate()
        {
        }

        // Make a predicate for sweep range.
        public void Predicate(int count, IIndexer indexer, ref double start, ref double stop)
        {
            Typesafe.ThrowForNull(indexer);

            // Below two points there is no step between start and stop to rescale, so the range is
            // left as given.
            if (count < 2)
                return;

            // The combined grid spans all passes. Example: 3 passes of 5 points give 3 * 4 + 1 =
            // 13 points.
            int _count = indexer.Count * (count - 1) + 1;

            double _start = start;
            double _stop = stop;

            int startIndex = indexer.Index;
            // The last point of this pass sits count - 2 steps of indexer.Count after its first.
            // Example: 3 passes, 5 points, pass 1 gives indexes 1 and 10 of 13.
            int stopIndex = indexer.Count * (count - 2) + indexer.Index;

            // rescale sweep range to generate a  forced stop point
            start = Sample(_start, _stop, _count, startIndex);
            // Start is overwritten first, so the stored copies keep the second sample on the
            // original range.
            stop = Sample(_start, _stop, _count, stopIndex);
        }
    }

    public class LinearInterlacedSweepRangePredicate : InterlacedSweepRangePredicate
    {
        public LinearInterlacedSweepRangePredicate() { }
        protected override double Sample(double start, double stop, int count, int index)
        {
            return SIM.AgB1500A.Primitives.LinearSeries.Sample(start, stop, count, index);
        }
    }

    public class ExponentialInterlacedSweepRangePredicate : InterlacedSweepRangePredicate
    {
        public ExponentialInterlacedSweepRangePredicate() { }
        protected override double Sample(double start, double stop, int count, int index)
        {
            return SIM.AgB1500A.Primitives.ExponentialSeries.Sample(start, stop, count, index);
        }
    }
}
