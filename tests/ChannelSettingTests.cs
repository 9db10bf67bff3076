/*
 * Tests the SMU channel settings on a SimulatedMainframe. Each test builds a setting on a numbered
 * unit, drives it through its interface properties, and checks two things: the clipped values it
 * reads back, and the Wnx, Sovc, Sopc, Mcws or Mcpwnx found in the context after SetUp. Across the
 * tests the voltage and current limits form tiers: 100 mA at 20 V, 50 mA at 30 V, and 20 mA at 50
 * V and at 100 V, with 100 V and 100 mA as outer bounds. A sweep channel takes its sweep setting
 * in its constructor and is then joined back to it. Copy constructors and Write/Read round trips
 * come last.
 */
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class ChannelSettingTests
    {
        [Fact]
        public void AVoltageBiasClipsToTheUnitAndSendsItsLevel()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuVStepBiasChannelSetting setting = new SmuVStepBiasChannelSetting(context, Rig.Smu(context, 1));
            ISmuBiasChannelSetting bias = setting;
            // 150 V lies beyond the 100 V bound, so the source reads back as 100.
            bias.Source = Rig.Q(150);
            Assert.Equal(100.0, bias.Source.Value);
            bias.Compliance = Rig.Q(0.5); // 100 mA at most, which allows 20 V only
            // A compliance of 0.5 A clips to 0.1 A, and 100 mA then pulls the 100 V source down to
            // 20 V, so source and compliance limit each other in both directions.
            Assert.Equal(new[] { 20.0, 0.1 }, Rig.Values(bias.Source, bias.Compliance));
            bias.Source = Rig.Q(-30); // 30 V allows 50 mA only
            // Setting the source to -30 V cuts the compliance from 0.1 A to 0.05 A, the current
            // that tier allows; the negative sign does not change the tier.
            Assert.Equal(0.05, bias.Compliance.Value, 9);

            ((IPolarityFilter)setting).LimitationByPolarity = LimitationByPolarity.Positive;
            Assert.Equal(0.0, bias.Source.Value);
            bias.Source = Rig.Q(-5);
            Assert.Equal(0.0, bias.Source.Value);
            bias.Source = Rig.Q(7);
            // The comparison voltage is clipped to 100 V in magnitude but keeps its sign.
            bias.OutputVoltageComparison = Rig.Q(-150);
            Assert.Equal(-100.0, bias.OutputVoltageComparison.Value);
            // ComplyToPower takes a signed argument, yet the Sopc below carries 0.5, its
            // magnitude.
            setting.ComplyToPower(-0.5);

            // A bias is sent as a Wnx whose start and stop both equal the 7 V source. Its
            // compliance is still the 0.05 A left by the -30 V step, because raising the source to
            // 7 V did not raise the compliance back.
            setting.SetUp();
            Wnx wnx = Rig.Last<Wnx>(context);
            Assert.Equal((Channel.Ch1, Wnx.OutputModes.Voltage), (wnx.Channel, wnx.OutputMode));
            Assert.Equal(new[] { 7.0, 7.0, 0.05 }, new[] { wnx.Start, wnx.Stop, wnx.Compliance });
            Assert.Equal(-100.0, Rig.Last<Sovc>(context).Voltage);
            Assert.Equal(0.5, Rig.Last<Sopc>(context).Power);
            // Zero switches the comparison off, and its text form then reads OFF rather than a
            // number.
            bias.OutputVoltageComparison = Rig.Q(0);
            Assert.Equal("OFF", bias.OutputVoltageComparison.ToString());
        }

        [Fact]
        public void ACurrentBiasAndItsVoltageComplianceLimitEachOther()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            // On a current bias the current is clipped, and the voltage compliance follows the
            // same tiers.
            SmuIStepBiasChannelSetting setting = new SmuIStepBiasChannelSetting(context, Rig.Smu(context, 2));
            ISmuBiasChannelSetting bias = setting;
            bias.Source = Rig.Q(0.5); // 100 mA at most
            Assert.Equal(0.1, bias.Source.Value, 9);
            bias.Compliance = Rig.Q(50); // 50 V allows 20 mA only
            Assert.Equal(new[] { 0.02, 50.0 }, Rig.Values(bias.Source, bias.Compliance));
            bias.Source = Rig.Q(-0.08); // 80 mA allows 20 V only
            Assert.Equal(20.0, bias.Compliance.Value, 9);
            ((IPolarityFilter)setting).LimitationByPolarity = LimitationByPolarity.Negative;
            bias.Source = Rig.Q(0.01);
            Assert.Equal(0.0, bias.Source.Value);
            bias.Source = Rig.Q(-0.01);

            // The Wnx goes to Ch2 with output mode Negative and carries the 20 V compliance left
            // from the -80 mA step.
            setting.SetUp();
            Wnx wnx = Rig.Last<Wnx>(context);
            Assert.Equal((Channel.Ch2, Wnx.OutputModes.Negative), (wnx.Channel, wnx.OutputMode));
            Assert.Equal(new[] { -0.01, -0.01, 20.0 }, new[] { wnx.Start, wnx.Stop, wnx.Compliance });
        }

        [Fact]
        public void APrimaryStaircaseSweepClipsItsEndsAndSendsTheSweep()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            // The sweep setting starts with SmuChannelSetting.Null. It is joined to the channel
            // setting only after that setting exists, because the channel setting takes the sweep
            // in its constructor.
            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            SmuPrimaryVStaircaseSweepChannelSetting setting = new SmuPrimaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 1), sweep);
            sweep.Channel = Rig.Join(context, 1, SmuOutputFunction.Primary, setting);
            ISmuPrimarySweepChannelSetting channel = setting;
            sweep.NumberOfSteps = 11;
            channel.Stop = Rig.Q(150);
            Assert.Equal(100.0, channel.Stop.Value);
            channel.Compliance = Rig.Q(0.1); // 100 mA allows 20 V only
            Assert.Equal(20.0, channel.Stop.Value, 9);
            // Step = (stop − start) / (steps − 1): with start 0, stop 20 and 11 steps, (20 − 0) /
            // 10 = 2 V.
            Assert.Equal(2.0, channel.Step.Value, 9);

            // The sweep is set up before the channel. The Mcws carries the default LinearSingle
            // mode and the 11 steps, and the Wnx carries a power compliance of 0 while none is
            // set.
            sweep.SetUp();
            setting.SetUp();
            Mcws mcws = Rig.Last<Mcws>(context);
            Assert.Equal((SweepMode.LinearSingle, 11), (mcws.Mode, mcws.NumOfStep));
            Wnx wnx = Rig.Last<Wnx>(context);
            Assert.Equal(new[] { 0.0, 20.0, 0.1, 0.0 }, new[] { wnx.Start, wnx.Stop, wnx.Compliance, wnx.PowerCompliance });

            channel.PowerCompliance = Rig.Q(-3); // 2 W at most; then the compliance no longer limits the ends
            channel.Stop = Rig.Q(100);
            // The power compliance is stored as its clipped magnitude of 2 W, and the 100 V stop
            // then passes with the 0.1 A compliance kept.
            Assert.Equal(new[] { 2.0, 100.0, 0.1 }, Rig.Values(channel.PowerCompliance, channel.Stop, channel.Compliance));
        }

        [Fact]
        public void ALogSweepKeepsItsEndsApartOnOneSideOfZero()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            SmuPrimaryVStaircaseSweepChannelSetting setting = new SmuPrimaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 1), sweep);
            sweep.Channel = Rig.Join(context, 1, SmuOutputFunction.Primary, setting);
            ISmuPrimarySweepChannelSetting channel = setting;
            // In linear mode the ends may lie on both sides of zero.
            channel.Start = Rig.Q(-2);
            channel.Stop = Rig.Q(5);
            Assert.Equal(-2.0, channel.Start.Value);
            // After the mode becomes LogSingle, ConformToSweepMode puts both ends on one sign. Of
            // -2 and 5 the larger magnitude is 5, which is positive, so start becomes 2.
            sweep.Mode = SweepMode.LogSingle;
            setting.ConformToSweepMode(); // the larger end's sign wins
            Assert.Equal(new[] { 2.0, 5.0 }, Rig.Values(channel.Start, channel.Stop));
            channel.Stop = Rig.Q(-5); // the end just set wins
            Assert.Equal(new[] { -2.0, -5.0 }, Rig.Values(channel.Start, channel.Stop));
            channel.Start = Rig.Q(0); // zero leaves for the least step on the positive side
            Assert.InRange(channel.Start.Value, 1e-9, 1e-3);
            // Both ends are positive again, with stop flipped back to 5, and the log sweep has no
            // linear step, so Step reads NaN.
            Assert.Equal(5.0, channel.Stop.Value);
            Assert.True(double.IsNaN(channel.Step.Value));
        }

        [Fact]
        public void PulsedSweepsClipToThePulsedLimits()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            // This pulsed setting is never joined to the sweep, yet it still clips its values and
            // sends its own Mcpwnx.
            SmuPrimaryVPulseSweepChannelSetting vpulse = new SmuPrimaryVPulseSweepChannelSetting(context, Rig.Smu(context, 1), sweep);
            ISmuPrimarySweepChannelSetting v = vpulse;
            ISmuPulseBaseSetting vbase = vpulse;
            int pulseSets = 0;
            // The four assignments of start and base below raise PulseSet four times.
            vpulse.PulseSet += (sender, args) => pulseSets++;
            v.Start = Rig.Q(150);
            Assert.Equal(100.0, v.Start.Value);
            vbase.PulseBase = Rig.Q(-50); // a swing across zero beyond 40 V takes the peak's sign
            // With the peak at 100 V, a base of -50 flips to 50.
            Assert.Equal(50.0, vbase.PulseBase.Value);
            v.Start = Rig.Q(30);
            // With the peak at 30 V, a base of -20 keeps its sign.
            vbase.PulseBase = Rig.Q(-20);
            Assert.Equal(-20.0, vbase.PulseBase.Value);
            Assert.Equal(4, pulseSets);
            // The Mcpwnx carries base -20, start 30 and the untouched stop of 0.
            vpulse.SetUp();
            Mcpwnx mcpwnx = Rig.Last<Mcpwnx>(context);
            Assert.Equal(new[] { -20.0, 30.0, 0.0 }, new[] { mcpwnx.PulseBase, mcpwnx.Start, mcpwnx.Stop });

            ISmuPrimarySweepChannelSetting i = new SmuPrimaryIPulseSweepChannelSetting(context, Rig.Smu(context, 2), sweep);
            i.Start = Rig.Q(0.5);
            i.Stop = Rig.Q(-0.05); // a current pulse does not swing across zero: the smaller end goes
            // A start of 0.5 A clips to 0.1 A, and the stop of opposite sign, -0.05, becomes 0.
            Assert.Equal(new[] { 0.1, 0.0 }, Rig.Values(i.Start, i.Stop));
            i.Compliance = Rig.Q(200); // 100 V at most, which allows 20 mA only
            Assert.Equal(new[] { 0.02, 100.0 }, Rig.Values(i.Start, i.Compliance));
        }

        [Fact]
        public void ASecondarySweepSendsTheValueOfEachStep()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            // The secondary sweep setting takes no context, only the null channel.
            SmuSecondarySweepSetting steps = new SmuSecondarySweepSetting(SmuChannelSetting.Null);
            SmuSecondaryVStaircaseSweepChannelSetting setting = new SmuSecondaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 2), steps);
            steps.Channel = Rig.Join(context, 2, SmuOutputFunction.Secondary, setting);
            steps.NumberOfSteps = 3;
            ISmuSecondarySweepChannelSetting channel = setting;
            channel.Start = Rig.Q(-1);
            channel.Stop = Rig.Q(3);
            channel.Compliance = Rig.Q(0.05);
            // (3 − (−1)) / (3 − 1) = 2 V per step over 3 steps.
            Assert.Equal(2.0, channel.Step.Value, 9);

            List<double> sent = new List<double>();
            // Indexes 0 to 2 send -1, 1 and 3; index 3 lies past the last step, so it sends the
            // stop of 3 again.
            for (int index = 0; index < 4; index++)
            {
                steps.StepIndex = index;
                setting.SetUp();
                sent.Add(Rig.Last<Wnx>(context).Start);
            }
            Assert.Equal(new[] { -1.0, 1.0, 3.0, 3.0 }, sent); // the index stays within the steps
            Assert.Equal((Channel.Ch2, 0.05), (Rig.Last<Wnx>(context).Channel, Rig.Last<Wnx>(context).Compliance));
            // With a power compliance set, the next SetUp also sends an Sopc of 0.5 W.
            channel.PowerCompliance = Rig.Q(0.5);
            setting.SetUp();
            Assert.Equal(0.5, Rig.Last<Sopc>(context).Power);
        }

        [Fact]
        public void ACopiedSettingTakesTheChoicesButKeepsItsOwnSamplingAndPolarity()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            SmuVStepBiasChannelSetting bias = new SmuVStepBiasChannelSetting(context, Rig.Smu(context, 1));
            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            SmuPrimaryVStaircaseSweepChannelSetting primary = new SmuPrimaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 1), sweep);
            // The secondary gets a sweep setting of its own, which is never joined.
            SmuSecondaryVStaircaseSweepChannelSetting secondary = new SmuSecondaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 2), new SmuSecondarySweepSetting(SmuChannelSetting.Null));
            ((ISmuDirectSampling)bias).Enabled = ((ISmuDirectSampling)primary).Enabled = true;
            foreach (IPolarityFilter x in new IPolarityFilter[] { bias, primary, secondary }) x.LimitationByPolarity = LimitationByPolarity.Positive;

            // Each copy constructor turns a staircase or step setting into the pulsed variant of
            // the same kind.
            object[] copies = { new SmuVPulseBiasChannelSetting(bias), new SmuPrimaryVPulseSweepChannelSetting(primary), new SmuSecondaryVPulseSweepChannelSetting(secondary) };
            foreach (object copy in copies)
            {
                // Each copy starts with its source's Positive filter and is then moved to
                // Negative, which shows the two filters are separate.
                Assert.Equal(LimitationByPolarity.Positive, ((IPolarityFilter)copy).LimitationByPolarity);
                ((IPolarityFilter)copy).LimitationByPolarity = LimitationByPolarity.Negative;
            }
            // Sampling Enabled is copied too. Disabling one copy and suspending the other leaves
            // both sources enabled, and the copy holds a sampling Setting object of its own.
            Assert.True(((ISmuDirectSampling)copies[0]).Enabled && ((ISmuDirectSampling)copies[1]).Enabled);
            ((ISmuDirectSampling)copies[0]).Enabled = false;
            ((ISmuDirectSamplingOperator)copies[1]).Suspend();

            Assert.True(((ISmuDirectSampling)bias).Enabled && ((ISmuDirectSampling)primary).Enabled);
            Assert.NotSame(((ISmuDirectSampling)primary).Setting, ((ISmuDirectSampling)copies[1]).Setting);
            ISmuSecondarySweepChannelSetting original = secondary;
            // A stop of 3 is positive, so it survives only because the secondary kept Positive
            // after its copy went Negative.
            original.Stop = Rig.Q(3);
            Assert.Equal(3.0, original.Stop.Value);
            foreach (IPolarityFilter x in new IPolarityFilter[] { bias, primary, secondary }) Assert.Equal(LimitationByPolarity.Positive, x.LimitationByPolarity);
        }

        [Fact]
        public void BiasAndSweepChannelsReadBackWhatTheyWrote()
        {
            SimulatedMainframe context = new SimulatedMainframe();
            // A single transfer entry holds separate sections for the bias, primary and secondary
            // channels.
            IvTracerSettingXferEntry entry = new IvTracerSettingXferEntry();
            // Each writer and reader pair shares the unit (and, for sweeps, the sweep setting), so
            // only the channel values pass through the entry.
            SmuVStepBiasChannelSetting bias = new SmuVStepBiasChannelSetting(context, Rig.Smu(context, 1)), biasRead = new SmuVStepBiasChannelSetting(context, Rig.Smu(context, 1));
            ISmuBiasChannelSetting b = bias, br = biasRead;
            b.Compliance = Rig.Q(0.01);
            b.Source = Rig.Q(-5);
            b.OutputVoltageComparison = Rig.Q(50);
            ((IPolarityFilter)bias).LimitationByPolarity = LimitationByPolarity.Negative;
            // Write fills the entry's constant section and Read fills the second setting from it.
            // The -5 V source survives because the filter is Negative.
            Rig.RoundTrip(entry.Bias.Channel.Constant, bias.Write, biasRead.Read);
            Assert.Equal(new[] { -5.0, 0.01, 50.0 }, Rig.Values(br.Source, br.Compliance, br.OutputVoltageComparison));
            Assert.Equal(LimitationByPolarity.Negative, ((IPolarityFilter)biasRead).LimitationByPolarity);

            SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
            SmuPrimaryVStaircaseSweepChannelSetting primary = new SmuPrimaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 1), sweep), primaryRead = new SmuPrimaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 1), sweep);
            ISmuPrimarySweepChannelSetting p = primary, pr = primaryRead;
            ((IPolarityFilter)primary).LimitationByPolarity = LimitationByPolarity.Positive;
            p.PowerCompliance = Rig.Q(0.5);
            p.Compliance = Rig.Q(0.02);
            p.Start = Rig.Q(1);
            p.Stop = Rig.Q(30);
            p.OutputVoltageComparison = Rig.Q(40);
            // A 30 V stop with a 20 mA compliance lies inside the tiers, so every value read back
            // equals what was written.
            Rig.RoundTrip(entry.Primary.Channel.Sweep, primary.Write, primaryRead.Read);
            Assert.Equal(new[] { 1.0, 30.0, 0.02, 0.5, 40.0 }, Rig.Values(pr.Start, pr.Stop, pr.Compliance, pr.PowerCompliance, pr.OutputVoltageComparison));
            Assert.Equal(LimitationByPolarity.Positive, ((IPolarityFilter)primaryRead).LimitationByPolarity);

            SmuSecondarySweepSetting steps = new SmuSecondarySweepSetting(SmuChannelSetting.Null);
            SmuSecondaryVStaircaseSweepChannelSetting secondary = new SmuSecondaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 2), steps), secondaryRead = new SmuSecondaryVStaircaseSweepChannelSetting(context, Rig.Smu(context, 2), steps);
            ISmuSecondarySweepChannelSetting s = secondary, sr = secondaryRead;
            ((IPolarityFilter)secondary).LimitationByPolarity = LimitationByPolarity.Negative;
            s.PowerCompliance = Rig.Q(0.5);
            s.Start = Rig.Q(-1);
            s.Stop = Rig.Q(-3);
            s.Compliance = Rig.Q(0.05);
            s.OutputVoltageComparison = Rig.Q(20);
            // Both ends are negative under the Negative filter, so neither is zeroed before the
            // round trip.
            Rig.RoundTrip(entry.Secondary.Channel.Sweep, secondary.Write, secondaryRead.Read);
            Assert.Equal(new[] { -1.0, -3.0, 0.05, 0.5, 20.0 }, Rig.Values(sr.Start, sr.Stop, sr.Compliance, sr.PowerCompliance, sr.OutputVoltageComparison));
            Assert.Equal(LimitationByPolarity.Negative, ((IPolarityFilter)secondaryRead).LimitationByPolarity);
        }
    }
}
