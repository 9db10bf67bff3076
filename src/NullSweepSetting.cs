using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides an implementation of <see cref="ISweepSetting" /> with the minimum requirement that is a single step
    /// and a single duplex and a single interlacing and a single step point and a single duplex point and a single
    /// interlacing point.
    /// </summary>
    public class NullSweepSetting : ISweepSetting, ISweepTiming
    {
        /// <summary>
        /// Gets zero.
        /// </summary>
        public IQualifiedDouble HoldTime
        {
            // A new zero hold time is created on each read.
            get { return new FullScaleQualifiedDouble(0.0); }
        }

        /// <summary>
        /// Gets <see cref="SweepMode.LinearSingle" />.
        /// </summary>
        public SweepMode Mode
        {
            // Single linear mode matches the single-step, non-duplex shape of this setting.
            get { return SweepMode.LinearSingle; }
        }

        /// <summary>
        /// Gets the number of steps in the sweep, which is <c>1</c>.
        /// </summary>
        public int StepCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the instance of the <see cref="NullIndexer" />.
        /// </summary>
        public IIndexer Interlacing
        {
            // A new indexer is returned on each read, and its count of one with index zero means
            // no interlacing.
            get { return new NullIndexer(); }
        }

        /// <summary>
        /// Gets the number of interlaced steps in the sweep, which is <c>1</c>.
        /// </summary>
        public int InterlacedStepCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the number of total samples in the single sweeping step, which is <c>1</c>.
        /// </summary>
        public int TotalSampleCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the number of sampling with the same sweeping value, meaning the average making sample count,
        /// which is <c>1</c>.
        /// </summary>
        public int SampleDivision
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the instance of the <see cref="NullIndexer" />.
        /// </summary>
        public IIndexer Duplex
        {
            // As with Interlacing, a count of one and an index of zero mean a single sweep
            // direction.
            get { return new NullIndexer(); }
        }

        /// <summary>
        /// Gets <c>1.0</c>.
        /// </summary>
        public double Gain
        {
            // A gain of 1.0 leaves values unscaled.
            get { return 1.0; }
        }
    }
}
