using System;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides an implementation of <see cref="ISampleFinder{TX,TY}" /> based on the rectangular method:
    /// a sample is captured if and only if it is located in the specified range.
    /// </summary>
    /// <typeparam name="TX">The type of X-axis data of the samples.</typeparam>
    /// <typeparam name="TY">The type of Y-axis data of the samples.</typeparam>
    public class RectangularSampleFinder<TX, TY> : ISampleFinder<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        /// <summary>
        /// The bounds are read through this range on every capture, so a change to the range
        /// affects later captures.
        /// </summary>
        private readonly IRange<TX, TY> range;
        /// <summary>
        /// Once set, this flag is never cleared, because the finder is not reset after
        /// construction.
        /// </summary>
        private bool found;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangularSampleFinder{TX,TY}" /> class.
        /// Patterns are assigned
        /// with <paramref name="range" />.
        /// Prior to that, <paramref name="range" /> should be <i>fixed</i> on both X and Y axes.
        /// </summary>
        /// <param name="range">The instance of range data.</param>
        public RectangularSampleFinder(IRange<TX, TY> range)
        {
            this.range = Typesafe.ThrowForNull(range);
            // This starts as false, so Found stays false until some sample lies inside the range.
            found = false;
        }
		
		#region I-F
        public bool Found
        {
            get { return found; }
        }

        public Sample<TX, TY> Find(Sample<TX, TY> sample)
        {
            // The OR-assignment makes Found sticky: one hit keeps it true even if later samples
            // fall outside. A null sample throws before the capture check runs.
            found |= Capture(Typesafe.ThrowForNull(sample));
            // The sample is returned unchanged whether or not it was captured.
            return sample;
        }
		#endregion

        private bool Capture(ISample<TX, TY> sample)
        {
            return Capture(sample, range.Minimum, range.Maximum);
        }

        private static bool Capture(ISample<TX, TY> sample, ISample<TX, TY> minimum, ISample<TX, TY> maximum)
        {
            return Capture(sample, minimum.X, minimum.Y, maximum.X, maximum.Y);
        }

        private static bool Capture(ISample<TX, TY> sample, TX xMin, TY yMin, TX xMax, TY yMax)
        {
            // All bounds are strict, so a sample lying exactly on any edge is not captured. For
            // example, with X from 0 to 10, X equal to 0 or 10 is rejected and X equal to 5 is
            // accepted. If the minimum is not below the maximum on some axis, nothing is ever
            // captured.
            return 0 > xMin.CompareTo(sample.X) &&
                   0 > yMin.CompareTo(sample.Y) &&
                   0 < xMax.CompareTo(sample.X) &&
                   0 < yMax.CompareTo(sample.Y);
        }
    }
}
