/*
 * Tests how a RetrievalSetting places the samples of each sweep pass into one grid, for interlaced
 * double sweeps and for duplex sweeps, and how the aliasing indexer orders its indexes. Each pass
 * is built from the primary sweep's current interlacing or duplex index. The loops advance that
 * index after every pass, so the order of passes matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class RetrievalTests
    {
        /// <summary>
        /// An SMU1 assignment for the given function, with no channel setting joined.
        /// </summary>
        internal static ISmuChannelUnitSetting Unit(ISetupContext context, SmuOutputFunction function)
        {
            return new SmuChannelSetting(context, new SmuChannelAssignment(new SmuDescriptor("SMU1", 1), "V1", "I1", SmuOutputMode.V, function), null);
        }

        [Fact]
        public void InterlacedPassesOfADoubleSweepFillEveryGridPointOnce()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuPrimarySweepSetting primary = new SmuPrimarySweepSetting(context, Unit(context, SmuOutputFunction.Primary));
            primary.NumberOfSteps = 10; // 0 V to 9 V: passes of 4, 3 and 3 points, 3 V apart
            primary.InterlacingEnabled = true;
            primary.Mode = SweepMode.LinearDouble;
            primary.Rewind();
            SmuSecondarySweepSetting secondary = new SmuSecondarySweepSetting(SmuChannelSetting.Null);
            InterlacedList<double> grid = new InterlacedList<double>();
            List<int> offsets = new List<int>();

            // Each pass advances the interlacing index; with offsets 0, 2 and 1, the forward
            // halves cover 0, 3, 6, 9 V, then 2, 5, 8 V, then 1, 4, 7 V.
            for (int pass = 0; pass < 3; pass++, primary.Interlacing.IndexNext())
            {
                RetrievalSetting retrieval = new RetrievalSetting(primary, secondary, default(Range<double, double>), true);
                // A double sweep of 10 steps yields 20 samples, forward then back, whatever the
                // pass.
                Assert.Equal(20, retrieval.SampleCount);
                double start = 0, stop = 9;
                int n = primary.InterlacedStepCount;
                // Passes other than the first narrow start and stop to that pass's first and last
                // step before the values are generated.
                if (retrieval.SampleIndexOffset > 0) new LinearInterlacedSweepRangePredicate().Predicate(primary.StepCount, primary.Interlacing, ref start, ref stop);
                // The instrument sweeps the pass there and back.
                double[] items = Enumerable.Range(0, 2 * n).Select(k => LinearSeries.Sample(start, stop, n, k < n ? k : 2 * n - 1 - k)).ToArray();
                // The forward half goes at the pass's forward offset, spaced by SampleIndexGain;
                // the return half starts at the complete alignment with the backward offset, so
                // over three passes each key of 0..19 is filled once.
                grid.Arrange(0, Interlace.PredicateDirectionalOffset(true, retrieval), retrieval.SampleIndexGain, items, 0, n);
                grid.Arrange(Interlace.PredicateCompleteAlignment(retrieval), Interlace.PredicateDirectionalOffset(false, retrieval), retrieval.SampleIndexGain, items, n, n);
                offsets.Add(retrieval.SampleIndexOffset);
            }

            Assert.Equal(new[] { 0, 2, 1 }, offsets);
            // After three passes the interlacing index wraps back to 0.
            Assert.Equal(0, primary.Interlacing.Index);
            Assert.Equal(Enumerable.Range(0, 20), grid.Keys);
            // The merged grid reads 0..9 V up, then 9..0 V back.
            Assert.Equal(Enumerable.Range(0, 20).Select(k => (double)(k < 10 ? k : 19 - k)), grid.Values.Select(v => Math.Round(v, 9)));
            // Taking 2 items from index 1 runs past the end of a 2-item array.
            Assert.Throws<ArgumentOutOfRangeException>(() => grid.Arrange(0, 0, 1, new double[2], 1, 2));
        }

        [Fact]
        public void DuplexPassesFlattenTheStepIndexAndShareTheStepCount()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuPrimarySweepSetting primary = new SmuPrimarySweepSetting(context, Unit(context, SmuOutputFunction.Primary));
            primary.NumberOfSteps = 5;
            // Polarity turns on duplex, so each step is swept in two passes, with gains 1 and -1.
            primary.Polarity = true;
            primary.Rewind();
            SmuSecondarySweepSetting secondary = new SmuSecondarySweepSetting(Unit(context, SmuOutputFunction.Secondary));
            secondary.NumberOfSteps = 5;
            // With secondary step 3 and a duplex count of 2, the flattened step index is 3 * 2 +
            // duplex index, so 6 then 7, out of a step count of 5 * 2 = 10.
            secondary.StepIndex = 3;

            List<int[]> passes = new List<int[]>();
            for (int pass = 0; pass < 2; pass++, primary.Duplex.IndexNext())
            {
                RetrievalSetting r = new RetrievalSetting(primary, secondary, default(Range<double, double>), true);
                passes.Add(new[] { (int)primary.Gain, r.DuplexCount, r.DuplexIndex, r.StepIndex, r.StepCount, r.SampleIndexGain, r.SampleCount });
                // The direct-sampling trigger must derive the same flattened index.
                Assert.Equal(r.StepIndex, new SmuDirectSamplingTriggerOperator(primary, secondary).DuplexStepIndex);
            }
            // Fields in order: gain, duplex count, duplex index, step index, step count, sample
            // index gain, sample count.
            Assert.Equal(new[] { 1, 2, 0, 6, 10, 1, 5 }, passes[0]);
            Assert.Equal(new[] { -1, 2, 1, 7, 10, 1, 5 }, passes[1]);
        }

        [Fact]
        public void AnAliasingIndexerVisitsEveryIndexOnceThenWraps()
        {
            // Walk records the start index and then each next one: 5 visits 0, 3, 1, 4, 2 and
            // wraps to 0; 6 visits 0, 4, 2, 1, 5, 3; a count of 0 stays at 0.
            Assert.Equal(new[] { 0, 3, 1, 4, 2, 0 }, Walk(new AliasingIndexer(5), 5));
            Assert.Equal(new[] { 0, 4, 2, 1, 5, 3, 0 }, Walk(new AliasingIndexer(6), 6));
            Assert.Equal(new[] { 0, 0 }, Walk(new AliasingIndexer(0), 1));
            // For every count up to 16, the first count indexes are a permutation of 0..count-1.
            for (int count = 1; count <= 16; count++)
            {
                Assert.Equal(Enumerable.Range(0, count), Walk(new AliasingIndexer(count), count).Take(count).OrderBy(i => i));
            }
        }

        private static int[] Walk(IIndexer indexer, int count)
        {
            List<int> indexes = new List<int> { indexer.Index };
            for (int i = 0; i < count; i++) indexes.Add(indexer.IndexNext());
            return indexes.ToArray();
        }
    }
}
