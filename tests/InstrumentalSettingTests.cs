/*
 * Tests that drive instrument settings against a SimulatedMainframe and check what they send, how
 * they round-trip through a settings tree, how scope ranges get widened and when a stop range
 * fires. Rig holds the helpers the test classes share. It looks up an SMU in the simulated
 * configuration and reads the log of commands written to the simulated control unit. It also wraps
 * numbers as qualified doubles, and writes then reads one entry of a fresh settings tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class InstrumentalSettingTests
    {
        [Fact]
        public void SetUpWritesEveryCommandAndOnlyChangedOnesAreUpdates()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            // The bias channel is bound to SMU channel 1 of the simulated configuration.
            SmuVStepBiasChannelSetting bias = new SmuVStepBiasChannelSetting(context, Rig.Smu(context, 1));
            // SetUp writes all nine commands, and the log keeps them in the order sent, with Wnx
            // last at index 8.
            bias.SetUp();
            IList<ICommand> log = Rig.Log(context);
            Assert.Equal(new[] { typeof(Ssrx), typeof(Fl), typeof(Sovc), typeof(Sopc), typeof(Cmm), typeof(Aad), typeof(Ri), typeof(Rv), typeof(Wnx) }, log.Select(x => x.GetType()));
            List<ICommandCache> updates = new List<ICommandCache>();
            // Straight after SetUp nothing differs from what was sent, so no update is collected
            // and the setting reports stillness.
            Assert.Equal(0, bias.CollectUpdates(updates));
            Assert.True(bias.TestStillness());

            // Changing the source start alters only the Wnx command, so one cache is collected and
            // it holds the new start of 5 V.
            bias.Source = Rig.Q(5);
            Assert.Equal(1, bias.CollectUpdates(updates));
            Command<Wnx> wnx = Assert.IsType<Command<Wnx>>(updates[0]);
            Assert.Equal(5.0, wnx.Buffer.Start);
            Assert.Equal(0.0, ((Wnx)log[8]).Start); // the log keeps what was sent, not the buffer
            // Cache marks the buffer as sent, so it no longer counts as an update; ClearCache then
            // makes it count again.
            wnx.Cache();
            Assert.Equal(0, bias.CollectUpdates(new List<ICommandCache>()));
            wnx.ClearCache();
            Assert.Equal(1, bias.CollectUpdates(new List<ICommandCache>()));
            // Collect gathers every command cache, changed or not, so it returns all nine.
            Assert.Equal(9, bias.Collect(new List<ICommandCache>()));
            // Both collectors reject a null list instead of returning zero.
            Assert.Throws<ArgumentNullException>(() => bias.Collect(null));
            Assert.Throws<ArgumentNullException>(() => bias.CollectUpdates(null));
        }

        [Fact]
        public void AScopeSettingReadsBackWhatItWroteToASettingsTree()
        {
            // The scope plots V1 against I1, in volts and amperes, linear on x and logarithmic on
            // y, over (-2 V, 1 nA) to (5 V, 0.1 A), with autoranging off.
            ScopeSetting<double, double> scope = new ScopeSetting<double, double>(new SimulatedMainframe())
                .Assign(new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("I1")))
                .Assign(new Sample<PhysicalUnit, PhysicalUnit>(PhysicalUnit.Parse("V"), PhysicalUnit.Parse("A")))
                .Assign(new Sample<ScopeScale, ScopeScale>(ScopeScale.Linear, ScopeScale.Log))
                .Assign(new Range<double, double>(new Sample<double, double>(-2, 1e-9), new Sample<double, double>(5, 0.1)))
                .AssignAutoRanging(false);
            ScopeSetting<double, double> read = new ScopeSetting<double, double>(new SimulatedMainframe());
            // Read takes its setting by ref and fills read from the same Scope entry that Write
            // used, so both touch the same nodes of the tree.
            Rig.RoundTrip(new IvTracerSettingXferEntry().Scope, x => ScopeSettingXferring.Write(x, scope), x => ScopeSettingXferring.Read(x, ref read));

            Assert.Equal(scope.Datum, read.Datum);
            Assert.Equal(scope.Unit, read.Unit);
            Assert.Equal(scope.Scale, read.Scale);
            Assert.Equal(scope.Range, read.Range);
            Assert.False(read.AutoRanging);
        }

        [Fact]
        public void ScopeRangingWidensDegenerateAxesForTheirScale()
        {
            ScopeRanging ranging = new ScopeRanging();
            // Worked cases, as (x0, y0, x1, y1): a flat linear x span of 3..3 opens to -3..3, and
            // a log y start of 0 becomes 5 / 1000 = 0.005 below the end of 5.
            Assert.Equal(Range(-3, 0.005, 3, 5), ranging.Adjust(Range(3, 0, 3, 5), Scales(ScopeScale.Linear, ScopeScale.Log)));
            // A log x span of -5..2 includes zero and is cut to end at -0.005, a thousandth of -5;
            // the flat linear y span 0..0 opens to -1..1.
            Assert.Equal(Range(-5, -1, -0.005, 1), ranging.Adjust(Range(-5, 0, 2, 0), Scales(ScopeScale.Log, ScopeScale.Linear)));
            // Both axes log and flat: x 2..2 opens to 0.002..2 and y 0..0 to 0.001..1.
            Assert.Equal(Range(0.002, 0.001, 2, 1), ranging.Adjust(Range(2, 0, 2, 0), Scales(ScopeScale.Log, ScopeScale.Log)));
            // A log x span that stays positive and a linear y span that isn't flat come back
            // unchanged.
            Assert.Equal(Range(1, -2, 10, 4), ranging.Adjust(Range(1, -2, 10, 4), Scales(ScopeScale.Log, ScopeScale.Linear)));
            // A flat linear x span at -2 opens to -2..2; y 0..1 is left alone.
            Assert.Equal(Range(-2, 0, 2, 1), ranging.Adjust(Range(-2, 0, -2, 1), Scales(ScopeScale.Linear, ScopeScale.Linear)));
        }

        [Fact]
        public void AStopRangeFindsTheFirstSampleStrictlyInsideIt()
        {
            StopCondition<double, double> condition = new StopCondition<double, double>(new SimulatedMainframe());
            IStopCondition<double, double> stop = condition;
            // A new condition has no range and reports itself null.
            Assert.True(stop.IsNull);
            stop.StopRange = new Range<double, double>(new Sample<double, double>(3, 0), new Sample<double, double>(20, 1));
            Assert.False(stop.IsNull);
            // The range runs from (3 V, 0 A) to (20 V, 1 A), and only samples strictly inside
            // count, so the first find is at 4 V.
            Assert.Equal(4, FirstFound(condition)); // (3 V, 3 mA) lies on the edge

            // Nullify clears the range, so the condition is null again and the sweep finds
            // nothing.
            stop.Nullify();
            Assert.True(stop.IsNull);
            Assert.Equal(-1, FirstFound(condition));
            // A range whose two corners coincide encloses nothing, so setting it leaves the
            // condition null.
            stop.StopRange = new Range<double, double>(new Sample<double, double>(5, 0.005), new Sample<double, double>(5, 0.005));
            Assert.True(stop.IsNull);
            Assert.Equal(-1, FirstFound(condition));
        }

        /// <summary>
        /// The index of the first sample of a 0..10 V sweep through 1 kOhm after which the finder
        /// reports a find, or -1.
        /// </summary>
        private static int FirstFound(StopCondition<double, double> condition)
        {
            // The finder checks each extended sample, ordered voltage then current, against the
            // condition's stop range.
            RectangularExtendedSampleFinder<IQualifiedDouble> finder = new RectangularExtendedSampleFinder<IQualifiedDouble>(new QualifiedStopRange(condition));
            for (int i = 0; i <= 10; i++)
            {
                // Sample i is i volts across 1 kOhm, giving i mA.
                finder.Find(new ExtendedSample<IQualifiedDouble>(new[] { Rig.Q(i), Rig.Q(i * 1e-3) }));
                // Returns at the first sample after which Found turns true; later samples are
                // never fed.
                if (finder.Found) return i;
            }
            return -1;
        }

        /// <summary>
        /// Builds a range from the corners (x0, y0) and (x1, y1).
        /// </summary>
        private static Range<double, double> Range(double x0, double y0, double x1, double y1)
        {
            return new Range<double, double>(new Sample<double, double>(x0, y0), new Sample<double, double>(x1, y1));
        }

        private static Sample<ScopeScale, ScopeScale> Scales(ScopeScale x, ScopeScale y) { return new Sample<ScopeScale, ScopeScale>(x, y); }
    }

    /// <summary>
    /// The simulated instrument and the settings tree as the tests use them.
    /// </summary>
    internal static class Rig
    {
        /// <summary>
        /// Looks up the SMU on the given channel, keyed by SMU plus its number, in the simulated
        /// configuration's map.
        /// </summary>
        public static Smu Smu(SimulatedMainframe context, int channel) { return context.Configuration.Map[new SmuDescriptor("SMU" + channel, channel)]; }

        /// <summary>
        /// The commands written so far to the simulated control unit, in the order sent; the cast
        /// requires the mainframe's I/O to be the simulated one.
        /// </summary>
        public static IList<ICommand> Log(SimulatedMainframe context) { return ((SimulatedControlUnitIO)context.Cuio).Written; }

        /// <summary>
        /// The latest command of type T in the log; LINQ's Last throws InvalidOperationException
        /// when none of that type was sent.
        /// </summary>
        public static T Last<T>(SimulatedMainframe context) where T : ICommand { return Log(context).OfType<T>().Last(); }

        /// <summary>
        /// Wraps a value as a full-scale qualified double, the form the settings take.
        /// </summary>
        public static IQualifiedDouble Q(double value) { return new FullScaleQualifiedDouble(value); }

        public static double[] Values(params IQualifiedDouble[] values) { return values.Select(v => v.Value).ToArray(); }

        /// <summary>
        /// Writes through entry into a new settings tree, then reads it back.
        /// </summary>
        public static void RoundTrip<T>(T entry, Action<XferArgs<ISetWriter, T>> write, Action<XferArgs<ISetReader, T>> read) where T : XferEntry
        {
            // A fresh setup package supplies the parameter set, so each round trip starts from its
            // own tree.
            ParameterSet tree = new Agilent.B1500.Transport.TracerTestSetup("x").ParameterSet;
            // Writer and reader are bound to the same entry, so Read looks at the nodes Write
            // filled.
            write(Xfer.Argue<ISetWriter, T>(tree, entry));
            read(Xfer.Argue<ISetReader, T>(tree, entry));
        }

        /// <summary>
        /// A channel assignment of SMU channel for the function, joined to its setting.
        /// </summary>
        public static SmuChannelSetting Join(SimulatedMainframe context, int channel, SmuOutputFunction function, ChannelSetting<Smu> setting)
        {
            SmuChannelAssignment assignment = new SmuChannelAssignment(new SmuDescriptor("SMU" + channel, channel), "V" + channel, "I" + channel, SmuOutputMode.V, function);
            return new SmuChannelSetting(context, assignment, setting);
        }
    }
}
