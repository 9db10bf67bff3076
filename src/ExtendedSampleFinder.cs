/*
 * Finders that look at each sample in a pass and record whether any fell inside a region, handing
 * every sample back unchanged.
 */
using System;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Found latches true once any sample lies strictly inside the rectangle given by range's
    /// Minimum and Maximum corners.
    /// </summary>
    public class RectangularExtendedSampleFinder<T> : IExtendedSampleFinder<T> where T : IComparable
    {
        private readonly IRange<T, T> range;
        private bool found;

        
        public RectangularExtendedSampleFinder(IRange<T, T> range)
        {
            this.range = Typesafe.ThrowForNull(range);
            this.found = false;
        }


        public bool Found
        {
            get { return found; }
        }

        public ExtendedSample<T> Find(ExtendedSample<T> sample)
        {
            // The |= keeps Found true after the first hit, and nothing in this class clears it.
            this.found |= this.Capture(Typesafe.ThrowForNull(sample));
            return sample;
        }


        private bool Capture(ExtendedSample<T> sample)
        {
            return Capture(sample, range.Minimum, range.Maximum);
        }


        private static bool Capture(ExtendedSample<T> sample, ISample<T, T> minimum, ISample<T, T> maximum)
        {
            return Capture(sample, minimum.X, minimum.Y, maximum.X, maximum.Y);
        }

        private static bool Capture(ExtendedSample<T> sample, T xMin, T yMin, T xMax, T yMax)
        {
            // The bounds are exclusive on both axes. With corners (0,0) and (10,10), the sample
            // (5,5) is captured, while (10,5) and (0,3) are not.
            return xMin.CompareTo(sample.X) < 0 && yMin.CompareTo(sample.Y) < 0 && xMax.CompareTo(sample.X) > 0 && yMax.CompareTo(sample.Y) > 0;
        }
    }

    /// <summary>
    /// Never reports a hit and passes every sample through, for use when no region applies.
    /// </summary>
    public class NullExtendedSampleFinder<T> : IExtendedSampleFinder<T>
    {
        public bool Found
        {
            get { return false; }
        }


        public ExtendedSample<T> Find(ExtendedSample<T> sample)
        {
            return sample;
        }
    }
}
