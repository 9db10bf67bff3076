/*
 * Converts between trace tracks and analysis suites in both directions. Building a suite from a
 * scope setting makes X and Y datum descriptors with units and adjusted ranges, sets up the graph
 * axes and the list, and writes the track into a sealed stream whose traces are padded to equal
 * length. Reading a data sink back cuts its rows into traces of the sink's partition size. When
 * the graph's X and Y name the same datum, the track carries that column twice, and writing it to
 * a stream drops the leading copy.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class TraceTranscriber
    {
        /// <summary>
        /// A single NaN value that every padding slot shares.
        /// </summary>
        private static readonly IQualifiedDouble nan;


        static TraceTranscriber()
        {
            TraceTranscriber.nan = new FullScaleQualifiedDouble(Double.NaN);
        }


        public Analysis.Methods.AnalysisSuite Transcribe(IScopeSetting<Double, Double> scoping, KeyValuePair<ServiceInterface.TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> tracking)
        {
            Analysis.Methods.AnalysisSuite suite = new Analysis.Methods.AnalysisSuite();


            Transcribe(Typesafe.ThrowForNull<IScopeSetting<Double, Double>>(scoping), Typesafe.ThrowForNull<KeyValuePair<ServiceInterface.TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>>(tracking), suite);

            return suite;
        }

        public KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> Transcribe(Analysis.Methods.AnalysisSuite suite, Analysis.Methods.ServiceInterface.IDataSink sink)
        {
            #region Trace defaultly.

            // A sink with no dimension yields the empty key and no traces.
            if (Typesafe.ThrowForNull<Analysis.Methods.ServiceInterface.IDataSink>(sink).Dimension < 1)
            {
                return new KeyValuePair<ServiceInterface.TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>(ServiceInterface.TraceTrackKey.Empty, new ExtendedSample<IQualifiedDouble>[0][]);
            }

            #endregion


            // Integer division decides the trace count: 10 rows with a partition size of 4 give 2
            // traces, and the last 2 rows are not read.
            ExtendedSample<IQualifiedDouble>[][] traces = new ExtendedSample<IQualifiedDouble>[sink.Count / sink.PartitionSize][];


            // Only the first Y axis is compared with the X axis.
            Boolean x_eq_y = suite.Setup.Vector.Graph.XAxis.Descriptor.Name == suite.Setup.Vector.Graph.YAxes[0].Descriptor.Name;


            for (int i = 0, j = -1; i < traces.Length; i++)
            {
                ExtendedSample<IQualifiedDouble>[] trace = new ExtendedSample<IQualifiedDouble>[sink.PartitionSize];

                for (int k = 0; k < trace.Length; k++)
                {
                    // j keeps counting across traces, so trace i at position k reads row
                    // i*PartitionSize+k.
                    IQualifiedDouble[] sample = sink[++j]; trace[k] = this.CreateSample(x_eq_y, sample);
                }

                traces[i] = trace;
            }

            return new KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>(this.CreateTrackKey(x_eq_y, sink.Descriptors), traces);
        }


        private ExtendedSample<IQualifiedDouble> CreateSample(Boolean x_eq_y, IQualifiedDouble[] sample)
        {
            if (x_eq_y)
            {
                // For example, the sample [a, b] becomes [a, a, b], so X and Y each get a column.
                // An empty sample becomes a single null slot.
                IQualifiedDouble[] duplicated = new IQualifiedDouble[sample.Length + 1]; 

                if (sample.Length > 0)
                {
                    duplicated[0] = sample[0];

                    sample.CopyTo(duplicated, 1);
                }


                return new ExtendedSample<IQualifiedDouble>(duplicated);
            }

            return new ExtendedSample<IQualifiedDouble>(sample);
        }

        private TraceTrackKey CreateTrackKey(Boolean x_eq_y, IDatumDescriptorSet desc)
        {
            StringCollection names = new StringCollection();


            // Keeps the names in step with CreateSample by listing the first name twice when X
            // equals Y.
            if (x_eq_y) { names.Add(desc[0].Name); }


            for (Int32 i = 0; i < desc.Count; i++)
            {
                names.Add(desc[i].Name);
            }


            return new TraceTrackKey(names);
        }


        private static void Transcribe(IScopeSetting<Double, Double> scoping, KeyValuePair<ServiceInterface.TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> tracking, Analysis.Methods.AnalysisSuite suite)
        {
            // The scoped range is adjusted for its scale before it is stored in the descriptors.
            Sample<DatumDescriptor, DatumDescriptor> datum = Transcribe(

                scoping.Datum, scoping.Unit, new ScopeRanging().Adjust(scoping.Range, scoping.Scale)

            );


            Analysis.Methods.VectorAnalysisSetup vector = suite.Setup.Vector;

            Transcribe(datum, scoping.Scale, vector.Graph);


            Transcribe(datum, vector.List);


            suite.SetDataStream(Transcribe(datum, tracking));
        }


        private static void Transcribe(Sample<DatumDescriptor, DatumDescriptor> datum, Sample<ServiceInterface.ScopeScale, ServiceInterface.ScopeScale> scale, Analysis.Methods.GraphAnalysisSetup graph)
        {
            // The X axis descriptor is overwritten, while a new Y axis is appended next to any
            // already present.
            graph.Enabled = true;


            Analysis.Methods.AxisSetup xAxis = graph.XAxis;
            xAxis.Descriptor = datum.X;

            Transcribe(scale.X, xAxis);


            Analysis.Methods.AxisSetup yAxis = new Analysis.Methods.AxisSetup();
            yAxis.Descriptor = datum.Y;

            Transcribe(scale.Y, yAxis);


            graph.YAxes.Add(yAxis);
        }


        private static void Transcribe(Sample<DatumDescriptor, DatumDescriptor> datum, Analysis.Methods.ListAnalysisSetup list)
        {
            list.Add(datum.X);


            // The list names each datum once, so when X and Y share a name only X is added.
            if (datum.Y.Name != datum.X.Name) { list.Add(datum.Y); }
        }


        private static TestDataStream Transcribe(Sample<DatumDescriptor, DatumDescriptor> datum, KeyValuePair<ServiceInterface.TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> tracking)
        {
            ServiceInterface.TraceTrackKey tag = tracking.Key; ExtendedSample<IQualifiedDouble>[][] track = tracking.Value;

            // The longest trace sets how many rows every trace takes in the stream.
            Int32 max_sample_count = GetMaxNos(track);


            DatumDescriptorSet set = new DatumDescriptorSet(new DatumDescriptor[] { datum.X, datum.Y });

            // The first two keys are replaced by X and Y, which carry units and ranges, and the
            // rest are added by name only. For example, the keys [Vd, Id, Vg] give X, Y and Vg.
            for (Int32 i = 2; i < tag.Keys.Count /* Both X and Y */; i++) { set.Add(new DatumDescriptor(tag.Keys[i])); }


            Boolean x_eq_y = datum.X.Name == datum.Y.Name;

            // With no samples, the stream is built without descriptors.
            TestDataStream stream = (max_sample_count > 0

                ? (new TestDataStream(set, max_sample_count))
                : (new TestDataStream())
            );


            IQualifiedDouble[] normalized = new IQualifiedDouble[set.Count];

            IQualifiedDouble[] filled = TraceTranscriber.Fill(new IQualifiedDouble[set.Count], TraceTranscriber.nan);


            for (int i = 0; i < track.Length; i++)
            {
                ExtendedSample<IQualifiedDouble>[] trace = track[i];

                for (int j = 0; j < trace.Length; j++)
                {
                    ExtendedSample<IQualifiedDouble> sample = trace[j];

                    if (x_eq_y) {

                        // Skips the leading duplicate written by CreateSample and shifts the
                        // remaining values one place left.
                        for (int k = 1; k < sample.Data.Length; k++) { normalized[k - 1] = sample.Data[k]; }

                        stream.Write(normalized);
                    }
                    else {

                        stream.Write(sample.Data);
                    }
                }


                // Shorter traces are padded with NaN rows. For example, with traces of 3 and 5
                // samples, both take 5 rows and the first gains 2 NaN rows.
                for (int j = trace.Length; j < max_sample_count; j++) { stream.Write(filled); }
            }


            // The stream is sealed only after the last write.
            stream.Seal(); return stream;
        }


        private static void Transcribe(ServiceInterface.ScopeScale scale, Analysis.Methods.AxisSetup setup)
        {
            switch (scale)
            {
                // Logarithm maps to a base-10 log scale, and every other value maps to a linear
                // scale.
                case ServiceInterface.ScopeScale.Logarithm:

                    setup.ScaleType = new Analysis.Methods.ServiceInterface.CommonLogScaleDescriptor();


                    break;

                default:

                    setup.ScaleType = new Analysis.Methods.ServiceInterface.LinearScaleDescriptor();


                    break;
            }
        }


        private static ServiceInterface.Sample<DatumDescriptor, DatumDescriptor> Transcribe(ServiceInterface.Sample<IDescriptor, IDescriptor> datum, ServiceInterface.Sample<PhysicalUnit, PhysicalUnit> unit, ServiceInterface.Range<Double, Double> range)
        {
            // Each axis gets its name, its unit and a minimum-to-maximum range made of full-scale
            // qualified doubles.
            DatumDescriptor x = new DatumDescriptor(datum.X.Name, null, unit.X, new QualifiedDoubleRange(

                    new FullScaleQualifiedDouble(range.Minimum.X), new FullScaleQualifiedDouble(range.Maximum.X)
                ));

            DatumDescriptor y = new DatumDescriptor(datum.Y.Name, null, unit.Y, new QualifiedDoubleRange(

                    new FullScaleQualifiedDouble(range.Minimum.Y), new FullScaleQualifiedDouble(range.Maximum.Y)
                ));


            return new ServiceInterface.Sample<DatumDescriptor, DatumDescriptor>(x, y);
        }


        private static Int32 GetMaxNos(ExtendedSample<IQualifiedDouble>[][] traces)
        {
            Int32 max = 0;


            for (Int32 i = 0; i < traces.Length; i++)
            {
                // An empty track leaves the maximum at 0.
                ExtendedSample<IQualifiedDouble>[] trace = traces[i]; if (max < trace.Length) { max = trace.Length; }
            }

            return max;
        }


        private static IQualifiedDouble[] Fill(IQualifiedDouble[] array, IQualifiedDouble value)
        {
            // The same instance goes into every slot.
            for (int i = 0; i < array.Length; i++) { array[i] = value; }

            return array;
        }
    }
}
