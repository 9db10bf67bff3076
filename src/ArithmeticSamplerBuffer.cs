/*
 * Keeps a grid of time points, each paired with a qualified value that starts as NaN, so
 * arithmetic results can be written by time and read back either as a trace or as a value at any
 * time. The constructors and Reset build the grid from a delay and a duration. The accessor
 * indexer stores a value at the grid point that Divide picks for a time, and reads values back
 * through LinearInterpolation. GetTrace copies the points into plain doubles. Every public path
 * takes sync, so a Reset that swaps the list cannot interleave with reads or writes from other
 * threads.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    using SampleType = Sample<double, double>;


    public class ArithmeticSamplerBuffer : AutoMarshalByRefObject, IArithmeticSamplerBuffer<double, double>, ArithmeticVariableSequence<double>.IAccessor
    {
        /// <summary>
        /// Grid step. CreateSamples and SetSampleAt divide durations by it, and QualifyTime stamps
        /// it on every time value.
        /// </summary>
        public const double Interval = 2e-6;

        /// <summary>
        /// The one lock shared by every reader and writer of samples.
        /// </summary>
        private readonly object sync;

        /// <summary>
        /// Time (X) and value (Y) pairs. Reset replaces the whole list, while SetSampleAt replaces
        /// single entries.
        /// </summary>
        private IList<Sample<IQualifiedDouble, IQualifiedDouble>> samples;


        /// <summary>
        /// A zero duration gives count 0 and so an empty grid.
        /// </summary>
        public ArithmeticSamplerBuffer() : this(0, 0) { }

        public ArithmeticSamplerBuffer(double delay, double duration)
        {
            this.sync = new object();
            this.samples = CreateSamples(delay, duration);
        }


        public ArithmeticSamplerBuffer Reset()
        {
            // Discards all points and written values, and returns the same object for chaining.
            lock (this.sync) { this.samples = CreateSamples(0, 0); return this; }
        }

        public ArithmeticSamplerBuffer Reset(double delay, double duration)
        {
            lock (this.sync) { this.samples = CreateSamples(delay, duration); return this; }
        }


        ITrace<double, double> IArithmeticSamplerBuffer<double, double>.GetTrace()
        {
            // Builds new sample objects from the current points, so values written later do not
            // reach the returned trace. The range is fixed at the origin.
            lock (this.sync) { return new CompactTrace<double, double>(0, CreateZeroRange(), CreateSampleArray(this.samples)); }
        }

        IQualifiedDouble IArithmeticSamplerBuffer<double, double>.QualifyAt(double time)
        {
            lock (this.sync) { return this.GetSampleAt(time); }
        }


        IQualifiedDouble ArithmeticVariableSequence<double>.IAccessor.this[double index]
        {
            get { lock (this.sync) { return this.GetSampleAt(index); } }
            set { lock (this.sync) { this.SetSampleAt(index, value); } }
        }


        /// <summary>
        /// With zero or one point there is nothing to interpolate between, so Round with the grid
        /// step is used. With two or more points, Interpolate works across the list.
        /// </summary>
        private IQualifiedDouble GetSampleAt(double time)
        {
            return (this.samples.Count <= 1) ?
                LinearInterpolation.Round(time, Interval, this.samples) :
                LinearInterpolation.Interpolate(time, this.samples);
        }

        private void SetSampleAt(double time, IQualifiedDouble value)
        {
            // On an empty grid there is no first time to measure from, so the write is dropped.
            if (this.samples.Count < 1)
                return;
            // For example, delay 1e-6 and time 5e-6 give elapsed 4e-6, which Divide by 2e-6 turns
            // into index 2.
            double elapsed = time - this.samples[0].X.Value;
            int i = LinearInterpolation.Divide(elapsed, Interval);
            // Times before the first point or past the last are ignored without an exception.
            if (i < 0 || i >= this.samples.Count)
                return;
            // Keeps the point's existing time qualifier and replaces only its value.
            this.samples[i] = new Sample<IQualifiedDouble, IQualifiedDouble>(this.samples[i].X, value);
        }


        /// <summary>
        /// Produces count+1 points covering both ends, e.g. duration 10e-6 gives count 5 and six
        /// points from delay to delay+10e-6. A duration shorter than half an Interval yields an
        /// empty list.
        /// </summary>
        private static IList<Sample<IQualifiedDouble, IQualifiedDouble>> CreateSamples(double delay, double duration)
        {
            var samples = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
            int count = LinearInterpolation.Divide(duration, Interval);
            if (count > 0)
            {
                double begin = delay;
                double end = delay + duration;
                // A single NaN object is shared by every new point until SetSampleAt replaces it.
                IQualifiedDouble nan = new FullScaleQualifiedDouble(double.NaN);
                // Each time is computed from i, begin, end and count rather than from the previous
                // point.
                for (int i = 0; i <= count; i++)
                    samples.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(QualifyTime(
                        LinearInterpolation.Interpolate(i, begin, end, count)), nan));
            }
            return samples;
        }

        private static Range<double, double> CreateZeroRange()
        {
            // Both ends of the range are (0, 0).
            return new Range<double, double>(new SampleType(0, 0), new SampleType(0, 0));
        }

        private static SampleType[] CreateSampleArray(IList<Sample<IQualifiedDouble, IQualifiedDouble>> samples)
        {
            // Copies only each X and Y Value, so qualifiers are not carried into the trace.
            var values = new SampleType[samples.Count];
            for (int i = 0; i < values.Length; i++)
            {
                Sample<IQualifiedDouble, IQualifiedDouble> s = samples[i];
                values[i] = new SampleType(s.X.Value, s.Y.Value);
            }
            return values;
        }


        private static IQualifiedDouble QualifyTime(double value)
        {
            // Every grid time carries Interval and a valid-validity qualifier.
            return new QualifiedDouble(value, int.MaxValue, Interval, new ValidValidityQualifier());
        }
    }
}
