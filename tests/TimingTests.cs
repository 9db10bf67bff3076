/*
 * Tests how step and pulse timing settings keep their times consistent when one of them changes,
 * and which commands SetUp sends for them. They also check that timing and sweep settings read
 * back what they wrote to a settings tree. Each setter may move another value, so the asserts
 * follow the chain in the order the values are set. Near compares times that went through the
 * instrument's resolution.
 */
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class TimingTests
    {
        [Fact]
        public void StepTimeAndApertureKeepTheirGap()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuStepCommonSetting setting = new SmuStepCommonSetting(context);
            ISmuStepCommonSetting common = setting;
            // An aperture of 1 ms is taken as given while the step time is still 0.
            common.ApertureTime = Rig.Q(1e-3);
            Assert.Equal(0.0, common.StepTime.Value); // AUTO puts no bound on the aperture
            common.StepTime = Rig.Q(5e-4); // the aperture leaves 32 us of the step
            // 5e-4 - 32e-6 = 4.68e-4.
            Assert.Equal(4.68e-4, common.ApertureTime.Value, 9);
            common.ApertureTime = Rig.Q(2e-3); // the step grows to the next 100 us past aperture + 32 us
            // 2e-3 + 32e-6 = 2.032e-3, rounded up to 2.1e-3.
            Assert.Equal(2.1e-3, common.StepTime.Value, 9);
            common.StepTime = Rig.Q(10);
            common.ApertureTime = Rig.Q(1);
            setting.HoldTime = Rig.Q(1000);
            // Values above their ranges are clipped: step time to 5 s, aperture to 20 ms and hold
            // time to 655.35 s.
            Assert.Equal(new[] { 5.0, 0.02, 655.35 }, Rig.Values(common.StepTime, common.ApertureTime, setting.HoldTime));

            setting.SetUp();
            Mct mct = Rig.Last<Mct>(context);
            // SetUp sends period and hold time in Mct and the aperture in AitHsTime.
            Assert.Equal(new[] { 5.0, 655.35, 0.02 }, new[] { mct.Period, mct.HoldTime, Rig.Last<AitHsTime>(context).ApertureTime });
        }

        [Fact]
        public void PulsePeriodApertureAndDelayFollowThePulse()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            Smu smu = Rig.Smu(context, 1);
            SmuPrimaryVPulseSweepChannelSetting output = new SmuPrimaryVPulseSweepChannelSetting(context, smu, new SmuPrimarySweepSetting(context, SmuChannelSetting.Null));
            SmuPulseCommonSetting setting = new SmuPulseCommonSetting(context);
            SmuPulseChannelSetting channel = new SmuPulseChannelSetting(context, smu, output, setting);
            // The common setting asks the lambda for the channels that bound its times; here it
            // returns the one channel whatever enabled is.
            setting.Associate(enabled => new List<ISmuPulseChannelTiming> { channel });
            ISmuPulseCommonSetting common = setting;
            ISmuPulseChannelSetting pulse = channel;

            common.PulsePeriod = Rig.Q(1e-3);
            // A 1 ms period is raised to 5 ms.
            Assert.Equal(5e-3, common.PulsePeriod.Value, 9);
            pulse.Duration = Rig.Q(10e-3); // the period holds the pulse and a 1 ms gap
            Assert.Equal(11e-3, common.PulsePeriod.Value, 9);
            pulse.PulseDelay = Rig.Q(3e-3);
            // 3 ms delay + 10 ms pulse + 1 ms gap = 14 ms.
            Assert.Equal(14e-3, common.PulsePeriod.Value, 9);
            common.PulsePeriod = Rig.Q(12e-3);
            // A shorter period is raised back to 14 ms.
            Assert.Equal(14e-3, common.PulsePeriod.Value, 9);
            common.ApertureTime = Rig.Q(20e-3); // the aperture ends by the peak's end at 13 ms
            // 3 ms delay + 10 ms pulse puts the end at 13 ms, which caps the 20 ms aperture.
            Assert.Equal(13e-3, common.ApertureTime.Value, 9);
            common.ApertureTime = Rig.Q(2e-3);
            // With a 2 ms aperture, the delay works out to 13 - 2 = 11 ms.
            Assert.Equal(11e-3, common.ActualApertureDelay.Value, 9); // AUTO ends the aperture with the peak
            common.ApertureDelay = Rig.Q(5e-3);
            common.ApertureTime = Rig.Q(10e-3);
            // A 5 ms delay plus a 10 ms aperture would end at 15 ms, past 13 ms, so the delay is
            // pulled back to 3 ms.
            Assert.Equal(3e-3, common.ApertureDelay.Value, 9);

            setting.SetUp();
            channel.SetUp();
            Mcpt mcpt = Rig.Last<Mcpt>(context);
            Mcpnt mcpnt = Rig.Last<Mcpnt>(context);
            // The common setting sends Mcpt with period and measurement delay; the channel sends
            // Mcpnt with its delay and duration.
            Assert.Equal(new[] { 14e-3, 3e-3, 3e-3, 10e-3 }, new[] { mcpt.Period, mcpt.MeasurementDelay, mcpnt.Delay, mcpnt.Duration }, new Near());

            ISmuPulseCommonSetting alone = new SmuPulseCommonSetting(context); // no channel bounds the aperture
            alone.PulsePeriod = Rig.Q(5e-3);
            alone.ApertureTime = Rig.Q(20e-3);
            // Without a channel the period grows to hold the aperture plus 1 ms, 20 + 1 = 21 ms;
            // cutting the period back to 5 ms then cuts the aperture to 5 - 1 = 4 ms.
            Assert.Equal(21e-3, alone.PulsePeriod.Value, 9);
            alone.PulsePeriod = Rig.Q(5e-3);
            Assert.Equal(4e-3, alone.ApertureTime.Value, 9);
        }

        [Fact]
        public void TimingAndSweepCommonSettingsReadBackWhatTheyWrote()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            IvTracerSettingXferEntry entry = new IvTracerSettingXferEntry();
            SmuStepCommonSetting step = new SmuStepCommonSetting(context), stepRead = new SmuStepCommonSetting(context);
            ((ISmuStepCommonSetting)step).StepTime = Rig.Q(5e-3);
            ((ISmuStepCommonSetting)step).ApertureTime = Rig.Q(1e-3);
            // Write and Read are passed as method groups for the same StepCommon entry.
            Rig.RoundTrip(entry.StepCommon, step.Write, stepRead.Read);
            Assert.Equal(new[] { 5e-3, 1e-3 }, Rig.Values(((ISmuStepCommonSetting)stepRead).StepTime, ((ISmuStepCommonSetting)stepRead).ApertureTime));

            SmuPulseCommonSetting pulse = new SmuPulseCommonSetting(context), pulseRead = new SmuPulseCommonSetting(context);
            ISmuPulseCommonSetting p = pulse, pr = pulseRead;
            p.PulsePeriod = Rig.Q(20e-3);
            p.ApertureTime = Rig.Q(1e-3);
            p.ApertureDelay = Rig.Q(2e-3);
            Rig.RoundTrip(entry.PulseCommon, pulse.Write, pulseRead.Read);
            Assert.Equal(new[] { 20e-3, 1e-3, 2e-3 }, Rig.Values(pr.PulsePeriod, pr.ApertureTime, pr.ApertureDelay), new Near());

            Smu smu = Rig.Smu(context, 1);
            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            SmuPulseChannelSetting channel = new SmuPulseChannelSetting(context, smu, new SmuPrimaryVPulseSweepChannelSetting(context, smu, sweep), null);
            // The reading channel shares the SMU and sweep but starts from its own values.
            SmuPulseChannelSetting channelRead = new SmuPulseChannelSetting(context, smu, new SmuPrimaryVPulseSweepChannelSetting(context, smu, sweep), null);
            ISmuPulseChannelSetting c = channel, cr = channelRead;
            c.PulseBase = Rig.Q(5);
            c.PulseDelay = Rig.Q(1e-3);
            c.Duration = Rig.Q(2e-3);
            Rig.RoundTrip(entry.Primary.Channel.Pulse, channel.Write, channelRead.Read);
            Assert.Equal(new[] { 5.0, 1e-3, 2e-3 }, Rig.Values(cr.PulseBase, cr.PulseDelay, cr.Duration), new Near());

            SmuPrimarySweepSetting sweepRead = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            sweep.HoldTime = Rig.Q(0.5);
            sweep.Mode = SweepMode.LogDouble;
            sweep.NumberOfSteps = 21;
            sweep.InterlacingEnabled = true;
            sweep.Polarity = true;
            Rig.RoundTrip(entry.Primary.Common, sweep.Write, sweepRead.Read);
            // The tuple compares every read-back field in one assert.
            Assert.Equal((0.5, SweepMode.LogDouble, 21, true, true), (sweepRead.HoldTime.Value, sweepRead.Common.Mode, sweepRead.NumberOfSteps, sweepRead.InterlacingEnabled, sweepRead.Polarity));

            SmuSecondarySweepSetting steps = new SmuSecondarySweepSetting(SmuChannelSetting.Null), stepsRead = new SmuSecondarySweepSetting(SmuChannelSetting.Null);
            steps.HoldTime = Rig.Q(0.25);
            steps.NumberOfSteps = 5;
            Rig.RoundTrip(entry.Secondary.Common, steps.Write, stepsRead.Read);
            // Only hold time and step count are checked for the secondary sweep.
            Assert.Equal((0.25, 5), (stepsRead.HoldTime.Value, stepsRead.NumberOfSteps));
        }

        /// <summary>
        /// Equal within 1e-12, for times that went through a resolution.
        /// </summary>
        private sealed class Near : IEqualityComparer<double>
        {
            /// <summary>
            /// An absolute difference under 1e-12 counts as equal.
            /// </summary>
            public bool Equals(double x, double y) { return System.Math.Abs(x - y) < 1e-12; }

            /// <summary>
            /// A constant hash gives equal hashes to any two values this comparer calls equal.
            /// </summary>
            public int GetHashCode(double value) { return 0; }
        }
    }
}
