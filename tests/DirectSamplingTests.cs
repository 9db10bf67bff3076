/*
 * Tests direct sampling on pulsed SMU channels over a SimulatedMainframe. Charge enables each
 * channel and hands it to the DirectSampling of the common pulse setting. That returns an operator
 * whose Sync, Index and Address choose what gets armed. SetUp on the common setting and on each
 * channel then writes Dsmplsetup and Dsmplarm commands, which are read back from the simulated
 * control unit. The first test reads one data row and the sample buffers; the second checks how
 * the armed event count follows the secondary step, interlace pass and duplex half.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class DirectSamplingTests
    {
        private static Smu Smu(ISetupContext context, int channel)
        {
            // Looks the unit up in the configuration map by a descriptor whose name is SMU
            // followed by the number.
            return context.Configuration.Map[new SmuDescriptor("SMU" + channel, channel)];
        }

        private static SmuVPulseBiasChannelSetting VPulse(ISetupContext context)
        {
            // A voltage pulse bias on unit 1 with a 10 mA compliance and a 2 V peak.
            SmuVPulseBiasChannelSetting channel = new SmuVPulseBiasChannelSetting(context, Smu(context, 1));
            channel.Compliance = new FullScaleQualifiedDouble(10e-3);
            channel.Source = new FullScaleQualifiedDouble(2.0);
            return channel;
        }

        private static double[] R(params double[] values)
        {
            // Rounds to 12 places so small floating errors do not fail array equality; NaN stays
            // NaN under Math.Round and still compares equal.
            return values.Select(x => System.Math.Round(x, 12)).ToArray();
        }

        private static ISmuDirectSamplingCommonOperator Charge(SmuPulseCommonSetting common, SmuPrimarySweepSetting primary, SmuSecondarySweepSetting secondary, params SmuBiasChannelSetting[] channels)
        {
            // Enables sampling on every channel, presets arming with a trigger operator over both
            // sweeps, then charges it with a list that pairs each channel with a null data name.
            foreach (SmuBiasChannelSetting channel in channels) ((ISmuDirectSampling)channel).Enabled = true;
            return ((ISmuMeasurementCommonSetting)common).DirectSampling.PresetArming(new SmuDirectSamplingTriggerOperator(primary, secondary))
                .Charge(() => channels.Select(c => new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(null, c)).ToList());
        }

        [Fact]
        public void ArmedPulsedChannelsSampleTheirPulseAfterTheTrigger()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SimulatedControlUnitIO cuio = (SimulatedControlUnitIO)context.Cuio;
            SmuPulseCommonSetting common = new SmuPulseCommonSetting(context);
            ((ISmuPulseCommonSetting)common).PulsePeriod = new FullScaleQualifiedDouble(10e-3);
            SmuVPulseBiasChannelSetting vpulse = VPulse(context);
            SmuIPulseBiasChannelSetting ipulse = new SmuIPulseBiasChannelSetting(context, Smu(context, 2));
            ipulse.Source = new FullScaleQualifiedDouble(0.5e-3);
            ISmuDirectSamplingCommonOperator op = Charge(common, new SmuPrimarySweepSetting(context, SmuChannelSetting.Null), new SmuSecondarySweepSetting(SmuChannelSetting.Null), vpulse, ipulse);
            ISmuDirectSamplingCommonSetting sampling = (ISmuDirectSamplingCommonSetting)op;
            // The 1 ms pulses end 890 us after the sampling origin (110 us into the period).
            sampling.Delay = new FullScaleQualifiedDouble(850e-6);
            // Before Sync and Index no address is chosen, so both parts are -1.
            Assert.Equal(new KeyValuePair<int, int>(-1, -1), sampling.Address());
            op.Sync().Index();
            common.PresetMonitorChannels(new[] { Channel.Ch1, Channel.Ch2 });
            common.SetUp();
            vpulse.SetUp();
            ipulse.SetUp();

            // The setup targets channel 1 with 101 samples, and the two Dsmplarm commands each
            // carry an event count of 1.
            Dsmplsetup setup = cuio.Written.OfType<Dsmplsetup>().First();
            Assert.Equal(new[] { 1, 101, 1, 1 }, new[] { (int)setup.Channel, setup.Nos }.Concat(cuio.Written.OfType<Dsmplarm>().Select(a => a.EventCount)));
            // Samples lie 2 µs apart, so 101 samples span 100 × 2 µs = 200 µs, from 850 µs to 1050
            // µs, which matches the buffer's X values below.
            Assert.Equal(R(2e-6, 958e-6), R(setup.Interval, setup.Delay));

            cuio.Write(new Xe());
            ChannelDataDecoder[] decoders;
            // SelectVI gives the decoders for V1 and I1; the reader fills one row of two values,
            // the current 2 mA first and then the voltage 2 V.
            vpulse.SelectVI(new DatumDescriptor("V1"), new DatumDescriptor("I1"), out _, out decoders, out _);
            IQualifiedDouble[][] row = { new IQualifiedDouble[2] };
            Assert.Equal(2, new DataFmt1XBin8BReader(cuio, decoders).Read(1500, row, 0));
            Assert.Equal(R(2e-3, 2), R(row[0][0].Value, row[0][1].Value));

            // Feed returns true on both channels, after which the buffers are read.
            Assert.True(((ISmuDirectSamplingOperator)vpulse).Operation.Feed() && ((ISmuDirectSamplingOperator)ipulse).Operation.Feed());
            ISmuDirectSamplerBuffer<double, double> v = ((ISmuDirectSampling)vpulse).Buffer, i = ((ISmuDirectSampling)ipulse).Buffer;
            // At 861 µs the sample is the peak and at 1001 µs the base, while 1.1 ms lies past the
            // last sample at 1050 µs, so the voltage there is NaN.
            Sample<double, double>[] samples = v.GetVoltageTrace().Samples;
            // Peak then base on SMU1 (2 V, 2 mA) and on SMU2 (0.5 mA forced, 0.5 V measured).
            Assert.Equal(R(101, 850e-6, 1050e-6, 2, 0, 2e-3, 2, 0, double.NaN, 0.5, 0.5e-3, 0), R(
                samples.Length, samples[0].X, samples[100].X, samples[0].Y, samples[100].Y, v.GetCurrentTrace().Samples[0].Y,
                v.QualifyVoltageAt(861e-6).Value, v.QualifyVoltageAt(1001e-6).Value, v.QualifyVoltageAt(1.1e-3).Value,
                i.QualifyVoltageAt(861e-6).Value, i.QualifyCurrentAt(861e-6).Value, i.GetCurrentTrace().Samples[100].Y));
        }

        [Fact]
        public void ArmingFollowsTheChosenStepAndEventOfAnInterlacedDuplexSweep()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SimulatedControlUnitIO cuio = (SimulatedControlUnitIO)context.Cuio;
            // Ten interlaced primary steps with both polarities; Rewind, then one interlace step
            // and one duplex step select the pass described below.
            SmuPrimarySweepSetting primary = new SmuPrimarySweepSetting(context, RetrievalTests.Unit(context, SmuOutputFunction.Primary));
            primary.NumberOfSteps = 10;
            primary.InterlacingEnabled = true;
            primary.Polarity = true;
            primary.Rewind();
            primary.Interlacing.IndexNext(); // the pass on grid points 2, 5, 8
            primary.Duplex.IndexNext();      // of reverse polarity
            SmuSecondarySweepSetting secondary = new SmuSecondarySweepSetting(RetrievalTests.Unit(context, SmuOutputFunction.Secondary));
            secondary.NumberOfSteps = 5;
            // StepIndex 3 is the fourth secondary step, which an ArmingStepCount of 4 matches.
            secondary.StepIndex = 3;
            SmuVPulseBiasChannelSetting channel = VPulse(context);
            ISmuDirectSamplingCommonOperator op = Charge(new SmuPulseCommonSetting(context), primary, secondary, channel);
            ISmuDirectSamplingCommonSetting sampling = (ISmuDirectSamplingCommonSetting)op;
            ISmuDirectSamplerOperation sampler = ((ISmuDirectSamplingOperator)channel).Operation;
            // Runs Sync and a channel SetUp, then returns the event count of the latest Dsmplarm.
            System.Func<int> sync = () => { op.Sync(); channel.SetUp(); return cuio.Written.OfType<Dsmplarm>().Last().EventCount; };

            Assert.Equal("LAST", sampling.ArmingEventCount.ToString());
            // The unset event count reads LAST; from here on, event 2 of step 4 is armed.
            sampling.ArmingEventCount = new IntegralQualifiedDouble(2);
            sampling.ArmingStepCount = new IntegralQualifiedDouble(4);
            Assert.False(sampler.Flush()); // nothing is set up yet
            Assert.Equal(2, sync());
            // Index fixes the address, after which Flush succeeds and writes a single Dsmplflush
            // to Ch1.
            op.Index();
            Assert.Equal(new KeyValuePair<int, int>(7, 5), sampling.Address());
            Assert.True(sampler.Flush());
            Assert.Equal(Channel.Ch1, cuio.Written.OfType<Dsmplflush>().Single().Channel);

            // At the third secondary step, which is not step 4, the armed count is 0.
            secondary.StepIndex = 2;
            Assert.Equal(0, sync());

            sampling.ArmingStepCount = null;  // EACH
            sampling.ArmingEventCount = null; // LAST: the pass's third point
            // With EACH the step no longer matters, and LAST is the pass's third grid point, so
            // the count is 3.
            Assert.Equal(3, sync());
            Assert.Equal("EACH", sampling.ArmingStepCount.ToString());
            // Address returns a new pair on each call: first (7, 5), then (5, 8).
            Assert.Equal(new KeyValuePair<int, int>(7, 5), sampling.Address());
            Assert.Equal(new KeyValuePair<int, int>(5, 8), sampling.Address());
            sampling.ArmingEventCount = new IntegralQualifiedDouble(5); // beyond the pass's 3 points
            // An event count past the pass's three points is held to 3.
            Assert.Equal(3, sync());

            // Suspend turns the channel's sampling off, and Resume turns it back on.
            op.Suspend();
            Assert.False(((ISmuDirectSampling)channel).Enabled);
            op.Resume();
            Assert.True(((ISmuDirectSampling)channel).Enabled);
        }
    }
}
