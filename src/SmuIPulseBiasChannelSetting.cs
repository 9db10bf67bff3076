/*
 * Keeps a current-pulse bias for one SMU channel in a single cached Mcpwnx command buffer, which
 * holds the pulse base, the pulse peak and the voltage compliance. The source, pulse-base and
 * compliance setters follow the same pattern. Each one copies the buffer, clips the new value
 * against limits from the pulsed traits, and then pulls the dependent values back inside their
 * limits. Finally it compares the buffer with the copy and raises PulseSet only if something
 * changed. Source and compliance ranges are fixed at auto, so only values, output order and
 * channel can vary.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using System.Collections.Generic;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.Spa.Functions;
    
    public class SmuIPulseBiasChannelSetting : SmuIBiasChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
    {
        /// <summary>
        /// Starts from a zero base and peak with negative output mode, auto current ranging, a
        /// compliance of 1.0 and a power compliance of 0.0.
        /// </summary>
        public SmuIPulseBiasChannelSetting(ISetupContext context, Smu smu) : base(context, smu)
        {
            this.mcpwnx = new Command<Mcpwnx>();
            this.mcpwnx.Buffer.Channel = smu.Channel;
            this.mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.Negative;
            this.mcpwnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = 0.0d;
            this.mcpwnx.Buffer.Start = 0.0d;
            this.mcpwnx.Buffer.Stop = this.mcpwnx.Buffer.Start;
            this.mcpwnx.Buffer.Compliance = 1.0d;
            this.mcpwnx.Buffer.PowerCompliance = 0.0d;
            // The event begins as InstrumentalSetting.Fallback instead of an empty handler list.
            this.pulseSet = InstrumentalSetting.Fallback;
        }

        /// <summary>
        /// Builds the same defaults as the unit-based constructor, taking the channel from x's
        /// unit, and then hands off to Adopt to carry settings over from x.
        /// </summary>
        public SmuIPulseBiasChannelSetting(SmuIBiasChannelSetting x) : base(x.ThrowForNull())
        {
            this.mcpwnx = new Command<Mcpwnx>();
            this.mcpwnx.Buffer.Channel = GetUnit(x).Channel;
            this.mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.Negative;
            this.mcpwnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = 0.0d;
            this.mcpwnx.Buffer.Start = 0.0d;
            this.mcpwnx.Buffer.Stop = this.mcpwnx.Buffer.Start;
            this.mcpwnx.Buffer.Compliance = 1.0d;
            this.mcpwnx.Buffer.PowerCompliance = 0.0d;
            this.pulseSet = InstrumentalSetting.Fallback;
            SmuBiasChannelSetting.Adopt(this, x);
        }

        IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            get
            {
                // The interface's pulse base goes through the same qualified getter and setter
                // path as the source, so it gets the same clipping and change notification.
                return this.GetPulseBase();
            }

            set
            {
                this.SetPulseBase(value.ThrowForNull());
            }
        }

        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        {
            get
            {
                return this.Traits.GetTypicalIPulseBases();
            }
        }

        public event EventHandler PulseSet
        {
            add
            {
                this.pulseSet += value;
            }

            remove
            {
                this.pulseSet -= value;
            }
        }

        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            get
            {
                // Timing limits depend on the current pulse peak, so they are read again whenever
                // the peak changes.
                return this.Traits.GetPulseTimingForIPulsePeak(this.PulsePeakSetting).Value;
            }
        }

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage range is looked up from the compliance, because this channel forces
            // current and only limits voltage.
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(this.Traits, this.ComplianceSetting), ref minimum, ref maximum);
        }

        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current range is looked up from the pulse peak only, not from the base.
            InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(this.Traits, this.PulsePeakSetting), ref minimum, ref maximum);
        }

        protected override SmuTraits Traits
        {
            get
            {
                // A new PulsedSmuTraits wrapper is created on every access, so every limit in this
                // class comes from the pulsed view of the base traits.
                return new PulsedSmuTraits(base.Traits);
            }
        }

        protected override bool TestSettingStillness()
        {
            return this.mcpwnx.Cached;
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);
            commands.Add(this.mcpwnx);
        }

        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);
            this.mcpwnx.Buffer.Channel = unit.Channel;
            // The snapshot is taken after the channel is updated, so a channel change alone does
            // not raise PulseSet.
            var oldCache = new Command<Mcpwnx>(this.mcpwnx);
            // The steps run in order: re-clip the peak for the new unit, fit the base to the peak,
            // and then shrink the compliance to fit both.
            this.SetPulsePeakInRange(this.PulsePeakSetting);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();
            this.ConformComplianceToPulsePeak();
            this.OnPulseSet(oldCache);
        }

        protected override void ConformToPower(double power)
        {
            var compliance = this.ComplianceSetting;
            // Power limiting uses whichever of base and peak has the larger magnitude, and picks
            // the base on a tie. For example, with base 0.02 and peak 0.1 the peak is used.
            this.ConformToPower(power, Math.Abs(this.PulseBaseSetting) < Math.Abs(this.PulsePeakSetting) ? this.PulsePeakSetting : this.PulseBaseSetting, ref compliance);
            // The computed compliance is accepted only if it tightens the limit. A larger value
            // leaves the current compliance unchanged.
            if (Math.Abs(compliance) < Math.Abs(this.ComplianceSetting))
            {
                this.ComplianceSetting = compliance;
            }
        }

        protected override int GetOutputOrder()
        {
            return this.mcpwnx.Buffer.OutputOrder;
        }

        protected override void SetOutputOrder(int value)
        {
            this.mcpwnx.Buffer.OutputOrder = value;
        }

        protected override IDescriptor GetSourceRange()
        {
            return SmuIsRanging.IsAuto;
        }

        /// <summary>
        /// The source range is always IsAuto, so any requested range is ignored.
        /// </summary>
        protected override void SetSourceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetSourceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuIsRanging.IsAuto.Name);
        }

        protected override IQualifiedDouble GetSource()
        {
            // The reported source is the pulse peak, with its resolution taken from the range
            // chosen by the larger of base and peak.
            return InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateIsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
        }

        protected override void SetSource(IQualifiedDouble value)
        {
            // Changing the peak can also change the base and the compliance, and all of them are
            // compared against this snapshot.
            var cache = new Command<Mcpwnx>(this.mcpwnx);
            this.SetPulsePeakInRange(value.Value);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();
            this.ConformComplianceToPulsePeak();
            this.OnPulseSet(cache);
        }

        protected override IQualifiedDouble[] GetSources()
        {
            return this.Traits.GetTypicalIPulsePeaks();
        }

        protected override IDescriptor GetComplianceRange()
        {
            return SmuVmRanging.VmAuto;
        }

        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuVmRanging.VmAuto.Name);
        }

        protected override IQualifiedDouble GetCompliance()
        {
            return this.Traits.CreateAutoRangingVsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// Compliance is clipped first, and then the base and the peak are each shrunk to the
        /// current allowed at that compliance.
        /// </summary>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            var cache = new Command<Mcpwnx>(this.mcpwnx);
            this.SetComplianceInRange(value.Value);
            this.ConformPulseBaseToCompliance();
            this.ConformPulsePeakToCompliance();
            this.OnPulseSet(cache);
        }

        protected override IQualifiedDouble[] GetCompliances()
        {
            return this.Traits.GetTypicalPulsedVCompliances();
        }

        protected IQualifiedDouble GetPulseBase()
        {
            return InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateIsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
        }

        /// <summary>
        /// Unlike the source setter, this only re-checks compliance against the base, after the
        /// base has been fitted to the peak.
        /// </summary>
        protected void SetPulseBase(IQualifiedDouble value)
        {
            var cache = new Command<Mcpwnx>(this.mcpwnx);
            this.SetPulseBaseInRange(value.Value);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();
            this.OnPulseSet(cache);
        }

        protected override ISmuIsRangePredicate CreateRangePredicate()
        {
            // The range predicate is given the current pulse base.
            return new SmuIPulseSpotRangePredicate(this.Traits, SmuIsRanging.IsAuto, this.PulseBaseSetting);
        }

        private SmuIsRange PredicateIsRange(double pulseBase, double pulsePeak)
        {
            try
            {
                // The range must cover both levels of the pulse. For example, base -0.002 and peak
                // 0.01 look up a range for 0.01.
                return this.Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak)));
            }
            catch
            {
                // If the lookup throws, the range for the largest peak allowed at zero compliance
                // is used instead.
                return this.Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, this.Traits.GetMaxIPulsePeakForVCompliance(0.0d));
            }
        }

        private double PulseBaseSetting
        {
            get
            {
                return this.mcpwnx.Buffer.PulseBase;
            }

            set
            {
                this.mcpwnx.Buffer.PulseBase = value;
            }
        }

        private double PulsePeakSetting
        {
            get
            {
                return this.mcpwnx.Buffer.Start;
            }

            // The peak is stored in both Start and Stop so the two always match.
            set
            {
                this.mcpwnx.Buffer.Start = value;
                this.mcpwnx.Buffer.Stop = value;
            }
        }

        private double ComplianceSetting
        {
            get
            {
                return this.mcpwnx.Buffer.Compliance;
            }

            set
            {
                this.mcpwnx.Buffer.Compliance = value;
            }
        }

        private void OnPulseSet(Command<Mcpwnx> x)
        {
            // Compares the whole buffer, so a change in base, peak or compliance counts, while
            // writing back the same values does not raise the event.
            if (this.mcpwnx.BufferEquals(x))
            {
                return;
            }

            this.pulseSet.Invoke(this, EventArgs.Empty);
        }

        private void SetPulseBaseInRange(double value)
        {
            // The first limit is the largest base allowed at zero compliance. The clipped value is
            // then passed through Qualify with the resolution of the predicted range, and only its
            // Value is kept.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIPulseBaseForVCompliance(0.0d));
            this.PulseBaseSetting = InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateIsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
        }

        private void SetPulsePeakInRange(double value)
        {
            // The peak follows the same two steps as the base, so its resolution also depends on
            // the current base.
            this.PulsePeakSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIPulsePeakForVCompliance(0.0d));
            this.PulsePeakSetting = InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateIsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
        }

        private void ConformPulseBaseToPulsePeak()
        {
            // The base is first limited by what the peak allows.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxIPulseBaseForIPulsePeak(this.PulsePeakSetting));
            // A negative product means the two have opposite signs, so the base is mirrored. For
            // example, peak 0.01 and base -0.002 give base 0.002.
            if (this.PulseBaseSetting * this.PulsePeakSetting < 0.0d)
            {
                this.PulseBaseSetting *= -1.0d;
            }
        }

        private void ConformComplianceToPulseBase()
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxVComplianceForIPulseBase(this.PulseBaseSetting));
        }

        private void ConformComplianceToPulsePeak()
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxVComplianceForIPulsePeak(this.PulsePeakSetting));
        }

        private void SetComplianceInRange(double value)
        {
            // A new compliance has to pass the zero-current limits for both the base and the peak.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVComplianceForIPulseBase(0.0d)), this.Traits.GetMaxVComplianceForIPulsePeak(0.0d));
        }

        private void ConformPulseBaseToCompliance()
        {
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxIPulseBaseForVCompliance(this.ComplianceSetting));
        }

        private void ConformPulsePeakToCompliance()
        {
            this.PulsePeakSetting = InstrumentalSetting.AbsClip(this.PulsePeakSetting, this.Traits.GetMaxIPulsePeakForVCompliance(this.ComplianceSetting));
        }

        /// <summary>
        /// This buffer holds all the state: base, peak, compliance, channel and output order.
        /// </summary>
        private readonly Command<Mcpwnx> mcpwnx;

        private EventHandler pulseSet;
    }
}
