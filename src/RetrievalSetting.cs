using System;
using System.Text;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Represents the retrieval setting.
    /// </summary>
    public class RetrievalSetting : AutoMarshalByRefObject, IRetrievalSetting
    {
        private readonly int sampleCount;
        private readonly int sampleDivision;
        private readonly int sampleAlignment;
        private readonly int sampleIndexGain;
        private readonly int sampleIndexOffset;
        private readonly int duplexCount;
        private readonly int duplexIndex;
        private readonly int stepCount;
        private readonly int stepIndex;
        /// <summary>
        /// The scoping range is stored as given and not validated.
        /// </summary>
        private readonly Range<double, double> scoping;
        private readonly bool traceable;

        /// <summary>
        /// Initializes a new instance of <b>RetrievalSetting</b> class. Sample division, duplex counts,
        /// and step counts are one.
        /// </summary>
        /// <param name="sampleCount">The number of samples.</param>
        public RetrievalSetting(int sampleCount)
            : this(sampleCount, 1, 1, 1, 0, 1, 0, 1, 0, default(Range<double, double>), false)
        {
        }

        /// <summary>
        /// Initializes a new instance of <b>RetrievalSetting</b> class with <paramref name="sweeping" />
        /// and <paramref name="stepping" />.
        /// </summary>
        /// <param name="sweeping">The sweeping setting of <see cref="ISweepSetting" />, which must not be <see langword="null" />.</param>
        /// <param name="stepping">The stepping setting of <see cref="IStepSetting" />, which must not be <see langword="null" />.</param>
        /// <param name="scoping">The scoping range.</param>
        /// <param name="traceable">True to indicate if the result should be returned, or false.</param>
        public RetrievalSetting(ISweepSetting sweeping, IStepSetting stepping, Range<double, double> scoping,
            bool traceable)
            : this(Typesafe.ThrowForNull(sweeping).TotalSampleCount, Typesafe.ThrowForNull(sweeping).SampleDivision,
                Typesafe.ThrowForNull(sweeping).StepCount, Typesafe.ThrowForNull(sweeping).Interlacing.Count, Typesafe.ThrowForNull(sweeping).Interlacing.Index, Typesafe.ThrowForNull(sweeping).Duplex.Count,
                Typesafe.ThrowForNull(sweeping).Duplex.Index, Typesafe.ThrowForNull(stepping).StepCount, Typesafe.ThrowForNull(stepping).StepIndex, scoping, traceable)
        {
        }

        /// <summary>
        /// Negative counts and indices are clamped to zero, while division, gain and step count are
        /// clamped to at least one, so the index arithmetic never divides or multiplies by a
        /// non-positive value. Note that the public sweep constructor passes the sweep step count
        /// as sampleAlignment and the interlacing count and index as index gain and offset.
        /// </summary>
        private RetrievalSetting(int sampleCount, int sampleDivision, int sampleAlignment, int sampleIndexGain,
            int sampleIndexOffset, int duplexCount, int duplexIndex, int stepCount, int stepIndex, Range<double, double> scoping, bool traceable)
        {
            // A negative sample count becomes zero, so the count reads as empty rather than
            // invalid.
            this.sampleCount = sampleCount < 0 ? 0 : sampleCount;
            this.sampleDivision = sampleDivision < 1 ? 1 : sampleDivision;
            this.sampleAlignment = sampleAlignment < 0 ? 0 : sampleAlignment;
            this.sampleIndexGain = sampleIndexGain < 1 ? 1 : sampleIndexGain;
            this.sampleIndexOffset = sampleIndexOffset < 0 ? 0 : sampleIndexOffset;
            // The duplex count may still be zero, and in that case StepIndex collapses to
            // duplexIndex.
            this.duplexCount = duplexCount < 0 ? 0 : duplexCount;
            this.duplexIndex = duplexIndex < 0 ? 0 : duplexIndex;
            // The step count is kept at least one so that StepCount stays positive when
            // duplexCount is positive.
            this.stepCount = stepCount < 1 ? 1 : stepCount;
            this.stepIndex = stepIndex < 0 ? 0 : stepIndex;
            this.scoping = scoping;
            this.traceable = traceable;
        }

        /// <summary>
        /// Gets the number of samples.
        /// </summary>
        public int SampleCount
        {
            get { return sampleCount; }
        }

        /// <summary>
        /// Gets the number of samples per one acquisition.
        /// </summary>
        public int SampleDivision
        {
            get { return sampleDivision; }
        }

        /// <summary>
        /// Gets the offset to skip data for alignment; which is the <c>SMU_count * acquisition_count * unit_oversampling</c>,
        /// or zero for non-secondary sweep.
        /// </summary>
        public int SampleAlignment
        {
            get { return sampleAlignment; }
        }

        /// <summary>
        /// Gets the index gain to locate sampled data throughout the samples; which is unity for all-in collection basis;
        /// otherwise it is the <c>acquisition_count</c>, or the <c>unit_oversampling</c>.
        /// </summary>
        public int SampleIndexGain
        {
            get { return sampleIndexGain; }
        }

        /// <summary>
        /// Gets the index offset to locate the sampled value through the data list; which is the <see cref="SampleAlignment" />
        /// for all-in collection basis; otherwise it is the <b>SampleIndex</b>.
        /// </summary>
        public int SampleIndexOffset
        {
            get { return sampleIndexOffset; }
        }

        /// <summary>
        /// Gets the number of duplex sweeping.
        /// </summary>
        public int DuplexCount
        {
            get { return duplexCount; }
        }

        /// <summary>
        /// Gets the index of duplex sweeping.
        /// </summary>
        public int DuplexIndex
        {
            get { return duplexIndex; }
        }

        /// <summary>
        /// Gets the number of steps.
        /// </summary>
        public int StepCount
        {
            // Steps are counted across duplex passes, the same on every pass. For example, 5 steps
            // and 2 duplex passes give 5*2 = 10.
            get { return stepCount * duplexCount; }
        }

        /// <summary>
        /// Gets the index of steps.
        /// </summary>
        public int StepIndex
        {
            // This flattens the step index and duplex index into a single index. For example, step
            // 3, 2 duplex passes and duplex index 1 give 3*2+1 = 7.
            get { return stepIndex * duplexCount + duplexIndex; }
        }

        /// <summary>
        /// Gets the scoping range.
        /// </summary>
        public Range<double, double> Scoping
        {
            get { return scoping; }
        }

        /// <summary>
        /// Gets a value indicating whether the sample unit is <c>traceable</c> (to be stored) or <c>trace-ignored</c>
        /// (or temporary used).
        /// </summary>
        public bool Traceable
        {
            get { return traceable; }
        }

        /// <summary>
        /// Gets the string representation.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return BuildString(",");
        }

        private string BuildString(string delimiter)
        {
            // The string lists fields in the order sampleCount, gain, offset, duplexCount,
            // duplexIndex, stepCount, stepIndex, scoping, traceable. It leaves out sampleDivision
            // and sampleAlignment, and uses the raw step fields rather than the computed StepCount
            // and StepIndex.
            return new StringBuilder()
                .Append(sampleCount).Append(delimiter)
                .Append(sampleIndexGain).Append(delimiter)
                .Append(sampleIndexOffset).Append(delimiter)
                .Append(duplexCount).Append(delimiter)
                .Append(duplexIndex).Append(delimiter)
                .Append(stepCount).Append(delimiter)
                .Append(stepIndex).Append(delimiter)
                .Append(scoping).Append(delimiter)
                .Append(traceable).ToString();
        }
    }
}
