/*
 * Integration tests that run an IvTracer against a simulated mainframe and check the rows it
 * records, the commands written to the simulator and how runs end. Sweep sets up a primary sweep
 * on the first channel and hooks Completed, which collects every reported exception into a shared
 * list under a lock. Run presets a finite number of circulations, calls Trace on the test thread
 * and requires exactly one completion without an exception. Interrupt runs endless circulations on
 * another thread and stops them with a given action. StartWaiting parks a thread in
 * WaitForCompletion, so waiting, finishing and aborting can be checked together. Rows reads the
 * recorder's last track rounded to nine decimals, so that float noise in the expected values does
 * not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Agilent.B1500.Analysis.Methods;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class TracerRunTests
    {
        /// <summary>
        /// One simulated mainframe per test instance; its written command log is read through Log.
        /// </summary>
        private readonly SimulatedMainframe context = new SimulatedMainframe();
        /// <summary>
        /// Holds the exception of each Completed event, null for a run that ended normally; Run and
        /// Interrupt compare counts before and after.
        /// </summary>
        private readonly List<Exception> completions = new List<Exception>();

        [Fact]
        public void SweepsReadTheLoadAndHoldTheirCompliance()
        {
            // 11 steps from 0 to 2 V give 0.2 V per step.
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 2, 1e-3, 11);
            ISmuBiasChannelSetting bias = (ISmuBiasChannelSetting)this.Add(tracer, 1, SmuOutputMode.V, SmuOutputFunction.Constant).Setting;
            bias.Source = Q(1);
            bias.Compliance = Q(0.01);

            ITrace<double, double> trace = this.Run(tracer, 1);
            Assert.Equal(new[] { "V1", "I1", "V2", "I2" }, T(tracer).Recorder.GetLastTrack().Key.Keys);
            // Each row is V1, I1, V2, I2, and the 1 mA compliance caps I1; for k = 7, V1 = 1.4 V
            // gives min(1.4 mA, 1 mA) = 1 mA. The 1 V bias draws 1 mA, within its 10 mA
            // compliance.
            double[][] expected = Enumerable.Range(0, 11).Select(k => R(0.2 * k, Math.Min(0.2e-3 * k, 1e-3), 1, 1e-3)).ToArray();
            Assert.Equal(expected, Rows(tracer));
            // The trace Run returns holds only the first two columns as X and Y.
            Assert.Equal(expected.Select(r => R(r[0], r[1])), trace.Samples.Select(s => R(s.X, s.Y)));
            Assert.Equal(11, Log(this.context).OfType<Mcws>().Last().NumOfStep);

            // A current pulse sweep reads V = I * 1 kOhm, held at its 2 V compliance.
            IvTracer pulsed = this.Sweep(SmuOutputMode.IPulse, 3e-3, 2, 4);
            this.Run(pulsed, 1);
            Assert.Equal(new[] { R(0, 0), R(1, 1e-3), R(2, 2e-3), R(2, 3e-3) }, Rows(pulsed));
            // The pulsed sweep is written as an Mcpws command with the 4 steps.
            Assert.Equal(4, Log(this.context).OfType<Mcpws>().Last().NumOfStep);
        }

        [Fact]
        public void ChannelEditsRebuildTheSettingsTheRunUses()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 2, 10e-3, 3);
            ((ISmuPrimarySweepChannelSetting)tracer.Channels[0].Setting).Start = Q(1);
            tracer.Channels[0].Assignment.Mode = SmuOutputMode.VPulse; // the same force kind keeps its values
            ISmuPrimarySweepChannelSetting pulsed = (ISmuPrimarySweepChannelSetting)tracer.Channels[0].Setting;
            // Start, stop and compliance carry over into the rebuilt pulsed setting, and GetPulse
            // gives a pulse only while the mode is pulsed.
            Assert.Equal(R(1, 2, 10e-3), R(pulsed.Start.Value, pulsed.Stop.Value, pulsed.Compliance.Value));
            Assert.NotNull(tracer.GetPulse(tracer.Channels[0].Assignment));
            tracer.Channels[0].Assignment.Mode = SmuOutputMode.V;
            Assert.Null(tracer.GetPulse(tracer.Channels[0].Assignment));

            SmuChannelSetting second = this.Add(tracer, 1, SmuOutputMode.V, SmuOutputFunction.Primary);
            Assert.Equal(SmuOutputFunction.Constant, tracer.Channels[0].OutputFunction); // one primary at most
            Assert.IsAssignableFrom<ISmuBiasChannelSetting>(tracer.Channels[0].Setting);
            Assert.Same(second, tracer.PrimarySweep.Channel);
            // Changing the unit and the voltage name renames the scope's X data at once, without a
            // run.
            second.Assignment.Unit = this.context.Configuration.Map.GetSmuDescriptors()[2];
            second.Assignment.VName = "Vx";
            Assert.Equal(new[] { "V1", "I1", "Vx", "I2" }, T(tracer).ScopeSetting.Data.X.Select(d => d.Name));
            ((ISmuPrimarySweepChannelSetting)second.Setting).Stop = Q(3);
            this.Run(tracer, 1);
            // The run uses the edited setting: the Wnx written for Ch3 sweeps 0 to the edited stop
            // of 3.
            Assert.Equal(new[] { R(0, 3) }, Log(this.context).OfType<Wnx>().Where(w => w.Channel == Channel.Ch3).Select(w => R(w.Start, w.Stop)));

            tracer.Remove(second.Assignment); // without a primary channel the run is one spot
            this.Run(tracer, 1);
            Assert.Equal(new[] { R(0, 0) }, Rows(tracer));
        }

        [Fact]
        public void ASecondaryChannelAndPolarityGiveOneTraceEachStepAndPass()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 2, 10e-3, 3);
            // The secondary steps 1, 1.5 and 2 V, and with polarity each step gets a positive then
            // a negative primary pass, giving 6 traces.
            ISmuSecondarySweepChannelSetting secondary = (ISmuSecondarySweepChannelSetting)this.Add(tracer, 1, SmuOutputMode.V, SmuOutputFunction.Secondary).Setting;
            secondary.Compliance = Q(10e-3);
            secondary.Stop = Q(2);
            secondary.Start = Q(1);
            tracer.SecondarySweep.NumberOfSteps = 3;
            tracer.PrimarySweep.Polarity = true;

            this.Run(tracer, 1);
            ExtendedSample<IQualifiedDouble>[][] traces = T(tracer).Recorder.GetLastTrack().Value;
            Assert.Equal(6, traces.Length);
            for (int k = 0; k < 6; k++)
            {
                // k / 2 picks the secondary step and k % 2 the sign; for k = 3, v2 = 1.5 and the
                // primary rows run 0, -1, -2 V with -1 mA per volt.
                double v2 = 1 + 0.5 * (k / 2), sign = k % 2 == 0 ? 1 : -1;
                Assert.Equal(new[] { 0, 1, 2 }.Select(i => R(sign * i, sign * i * 1e-3, v2, v2 * 1e-3)), Rows(tracer, k));
            }
            // The whole run is one track, and the tracker holds the same traces array the recorder
            // has.
            Assert.Equal(1, T(tracer).Tracker.Count);
            Assert.Same(traces, T(tracer).Tracker.RecallAt(0).Value);
        }

        [Fact]
        public void InterlacedSweepsReturnTheirPointsInSweepOrder()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 8, 10e-3, 9);
            tracer.PrimarySweep.InterlacingEnabled = true;
            this.Run(tracer, 1);
            // Two passes of 5 and 4 points, 2 V apart, give 0 V to 8 V in order.
            Assert.Equal(new[] { 5, 4 }, Log(this.context).OfType<Mcws>().Select(c => c.NumOfStep).Distinct());
            Assert.Equal(Enumerable.Range(0, 9).Select(v => R(v, v * 1e-3)), Rows(tracer));

            // A double sweep adds the way back: 18 rows rising 0 to 8 and falling 8 to 0, since k
            // = 9 maps to 17 - 9 = 8.
            tracer.PrimarySweep.Mode = SweepMode.LinearDouble;
            this.Run(tracer, 1);
            Assert.Equal(Enumerable.Range(0, 18).Select(k => k < 9 ? k : 17 - k).Select(v => R(v, v * 1e-3)), Rows(tracer));
        }

        [Fact]
        public void ComputedColumnsJoinTheTraceAsLhsOpRhs()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 2, 10e-3, 3);
            ITracer<double, double> t = tracer;
            // The disabled Off column is left out of the key. Q builds on P, and "1m" counts as
            // 0.001, since at 1 V and 1 mA, P = 1e-3 and Q = 0. R = V1 / I1 = 1000, and at 0 V and
            // 0 A it is 0 / 0, which gives NaN.
            t.Arithmetics[0] = Op("P", ArithmeticBinomialOperation.Arithmetics.multiply, "V1", "I1", true);
            t.Arithmetics[1] = Op("Off", ArithmeticBinomialOperation.Arithmetics.add, "V1", "I1", false);
            t.Arithmetics[2] = Op("Q", ArithmeticBinomialOperation.Arithmetics.subtract, "P", "1m", true);
            t.Arithmetics[3] = Op("R", ArithmeticBinomialOperation.Arithmetics.divide, "V1", "I1", true);
            this.Run(tracer, 1);
            Assert.Equal(new[] { "V1", "I1", "P", "Q", "R" }, t.Recorder.GetLastTrack().Key.Keys);
            double[][] rows = Rows(tracer);
            Assert.Equal(new[] { R(1, 1e-3, 1e-3, 0, 1000), R(2, 2e-3, 4e-3, 3e-3, 1000) }, rows.Skip(1));
            Assert.True(double.IsNaN(rows[0][4]));
        }

        [Fact]
        public void AStopRangeEndsTheTraceAndTheRunAtItsFirstSample()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 2, 10e-3, 11);
            // The first sample inside X 0.7 to 5 and Y 0 to 1 is 0.8 V with 0.8 mA. It is the last
            // row kept, and of the 3 circulations asked for, only one track is recorded. The run
            // still reports no exception.
            T(tracer).StopCondition.StopRange = new Range<double, double>(new Sample<double, double>(0.7, 0), new Sample<double, double>(5, 1));
            ITrace<double, double> trace = this.Run(tracer, 3);
            Assert.Equal(1, T(tracer).Recorder.Count);
            Assert.Equal(new[] { 0, 0.2, 0.4, 0.6, 0.8 }, Rows(tracer).Select(r => r[0]));
            Assert.Equal(5, trace.Samples.Length);
        }

        [Fact]
        public void CirculationsAnAbortOrACancelEndTheRunAndWakeAWaiter()
        {
            IvTracerTestSetup setup = new IvTracerTestSetup(this.context);
            this.Sweep(SmuOutputMode.V, 1, 10e-3, 3, setup.Tracer);
            ITracer<double, double> t = setup.Tracer;
            this.Run(setup.Tracer, 3);
            Assert.Equal(3, t.Recorder.Count);

            // The waiter blocks before a one-circulation run starts on another thread; a normal
            // end gives it true.
            bool? waited = null;
            Thread waiter = this.StartWaiting(setup, r => waited = r);
            t.PresetFiniteCirculation(1);
            new Thread(() => t.Trace()).Start();
            Assert.True(waiter.Join(10000));
            Assert.True(waited);

            waiter = this.StartWaiting(setup, r => waited = r);
            // An abort is reported as TracingAbortedException and gives the waiter false.
            Assert.IsType<TracingAbortedException>(this.Interrupt(setup.Tracer, () => t.Abort()));
            Assert.True(waiter.Join(10000));
            Assert.False(waited);

            // Cancelling a tracer that never ran reports a completion without an exception.
            T(this.Sweep(SmuOutputMode.V, 1, 10e-3, 3)).Cancel();
            Assert.Null(this.completions.Last());
        }

        [Fact]
        public void TheTrackedTraceTranscribesToAnAnalysisSuiteAndIsRestoredFromIt()
        {
            IvTracerTestSetup setup = new IvTracerTestSetup(this.context);
            this.Sweep(SmuOutputMode.V, 2, 1e-3, 5, setup.Tracer);
            setup.Profile.Name = "Resistor";
            this.Run(setup.Tracer, 1);

            AnalysisSuite suite = setup.QueryTrackedTrace();
            Assert.Equal("Resistor", suite.Setup.Title);
            // The data sink holds the 5 swept samples, and the profile name became the suite
            // title.
            Assert.Equal(5, suite.GetDataStream().DataSink.Count);

            IvTracerTestSetup restored = new IvTracerTestSetup(new SimulatedMainframe());
            // Restoring without a data stream leaves the tracker empty; with the stream, the track
            // comes back with its names and the same X and Y values.
            restored.Restore(suite, null);
            Assert.Equal(0, T(restored.Tracer).Tracker.Count);
            restored.Restore(suite, suite.GetDataStream());
            KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track = T(restored.Tracer).Tracker.RecallAt(0);
            Assert.Equal(new[] { "V1", "I1" }, track.Key.Keys);
            Assert.Equal(Rows(setup.Tracer), track.Value[0].Select(s => R(s.X.Value, s.Y.Value)));
        }

        [Fact]
        public void DirectSamplingOnAPulsedChannelFillsItsBufferDuringARun()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.VPulse, 2, 10e-3, 3);
            ISmuDirectSampling sampling = (ISmuDirectSampling)tracer.Channels[0].Setting;
            // The buffer is empty until a run with sampling enabled.
            Assert.Empty(sampling.Buffer.GetVoltageTrace().Samples);
            sampling.Enabled = true;
            this.Run(tracer, 1);
            // The last step's 2 V pulse (2 mA), sampled over time.
            Assert.Contains(sampling.Buffer.GetVoltageTrace().Samples, s => Math.Abs(s.Y - 2) < 1e-9);
            Assert.Contains(sampling.Buffer.GetCurrentTrace().Samples, s => Math.Abs(s.Y - 2e-3) < 1e-12);

            // A staircase run leaves the choice, handed on to the rebuilt setting, as it was.
            tracer.Channels[0].Assignment.Mode = SmuOutputMode.V;
            sampling = (ISmuDirectSampling)tracer.Channels[0].Setting;
            Assert.True(sampling.Enabled);
            this.Run(tracer, 1);
            // A staircase run leaves Enabled as it was.
            Assert.True(sampling.Enabled);
        }

        [Fact]
        public void InstrumentErrorsAndAnOpenInterlockEndTheRunAndAreReported()
        {
            IvTracer tracer = this.Sweep(SmuOutputMode.V, 1, 10e-3, 3);
            SimulatedControlUnitIO cuio = (SimulatedControlUnitIO)this.context.Cuio;
            // The masked code ends the run without failing it; another code fails it.
            Assert.Null(this.Interrupt(tracer, () => cuio.RaiseError(227)));
            Assert.IsType<InvalidOperationException>(this.Interrupt(tracer, () => cuio.RaiseError(100)));
            // An open interlock outranks the abort that ends the run.
            Assert.IsType<InterlockOpenException>(this.Interrupt(tracer, () => { cuio.OpenInterlock(42); tracer.Abort(); }));
            // Once the run has ended, extended command mode is off, and a normal run succeeds
            // again.
            Assert.False(cuio.ExtendedCommandMode);
            this.Run(tracer, 1);
        }

        /// <summary>
        /// Wraps a number as a full-scale qualified value for setting sources, stops and
        /// compliances.
        /// </summary>
        private static IQualifiedDouble Q(double value) => new FullScaleQualifiedDouble(value);

        /// <summary>
        /// Rounds to 9 decimals, so that 0.2 * 3, which is 0.6000000000000001, equals 0.6.
        /// </summary>
        private static double[] R(params double[] values) => values.Select(v => Math.Round(v, 9)).ToArray();

        /// <summary>
        /// The commands the simulator has received, in the order they were written.
        /// </summary>
        private static IList<ICommand> Log(SimulatedMainframe context) => ((SimulatedControlUnitIO)context.Cuio).Written;

        /// <summary>
        /// The ITracer view through which the tests reach the recorder, tracker, stop condition,
        /// circulations and Trace.
        /// </summary>
        private static ITracer<double, double> T(IvTracer tracer) => tracer;

        private static ArithmeticBinomialOperation Op(string id, ArithmeticBinomialOperation.Arithmetics op, string lhs, string rhs, bool enabled)
            => new ArithmeticBinomialOperation(id) { Arithmetic = op, Lhs = lhs, Rhs = rhs, Enabled = enabled };

        // The rows of one trace of the last track, rounded.
        private static double[][] Rows(IvTracer tracer, int trace = 0)
            => T(tracer).Recorder.GetLastTrack().Value[trace].Select(s => R(s.Data.Select(x => x.Value).ToArray())).ToArray();

        // Runs count circulations, which must complete without failure.
        private ITrace<double, double> Run(IvTracer tracer, int count)
        {
            // Only the reports added by this run are checked, so earlier runs on the same tracer
            // do not count.
            int reported = this.completions.Count;
            T(tracer).PresetFiniteCirculation(count);
            ITrace<double, double> trace = T(tracer).Trace();
            Assert.Equal(new Exception[] { null }, this.completions.Skip(reported));
            return trace;
        }

        // A tracer (a new one on the test's mainframe by default) whose SMU1 sweeps 0 to stop.
        private IvTracer Sweep(SmuOutputMode mode, double stop, double compliance, int steps, IvTracer tracer = null)
        {
            tracer = tracer ?? new IvTracer(this.context);
            // The list is locked because Completed can be raised on the thread that runs the
            // trace.
            tracer.Completed += (sender, e) => { lock (this.completions) this.completions.Add(e.Exception); };
            // The mode is set first, since changing it rebuilds Setting, which is then read as the
            // primary sweep.
            tracer.Channels[0].Assignment.Mode = mode;
            ISmuPrimarySweepChannelSetting primary = (ISmuPrimarySweepChannelSetting)tracer.Channels[0].Setting;
            primary.Compliance = Q(compliance);
            primary.Stop = Q(stop);
            tracer.PrimarySweep.NumberOfSteps = steps;
            return tracer;
        }

        /// <summary>
        /// Names the channel after its zero-based unit index, so unit 1 gets V2 and I2.
        /// </summary>
        private SmuChannelSetting Add(IvTracer tracer, int unit, SmuOutputMode mode, SmuOutputFunction function)
            => tracer.Add(new SmuChannelAssignment(this.context.Configuration.Map.GetSmuDescriptors()[unit], "V" + (unit + 1), "I" + (unit + 1), mode, function));

        // Runs endless circulations on another thread, interrupts them once a track is recorded,
        // and gives what Completed reported.
        private Exception Interrupt(IvTracer tracer, Action interrupt)
        {
            int reported = this.completions.Count;
            T(tracer).PresetInfiniteCirculation();
            // The recorder is emptied so that the spin below waits for a track recorded by this
            // run.
            T(tracer).Recorder.RemoveAll();
            Thread run = new Thread(() => T(tracer).Trace());
            run.Start();
            // Waits up to 10 s for the first track, so the interrupt lands while the run is busy.
            SpinWait.SpinUntil(() => T(tracer).Recorder.Count > 0, 10000);
            interrupt();
            Assert.True(run.Join(10000));
            // The interrupted run must report exactly one completion, which is handed back.
            Assert.Equal(reported + 1, this.completions.Count);
            return this.completions.Last();
        }

        // A thread in WaitForCompletion, given back once it waits.
        private Thread StartWaiting(IvTracerTestSetup setup, Action<bool> done)
        {
            Thread waiter = new Thread(() => done(setup.WaitForCompletion()));
            waiter.Start();
            // The caller goes on only once the waiter is blocked, so a run started next cannot
            // finish before WaitForCompletion begins.
            SpinWait.SpinUntil(() => (waiter.ThreadState & ThreadState.WaitSleepJoin) != 0, 10000);
            return waiter;
        }
    }
}
