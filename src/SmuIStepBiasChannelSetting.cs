/*
 * Keeps a constant current bias for one SMU channel in a single cached Wnx command buffer, which
 * holds the source current and the voltage compliance. Setting the source clips it to the largest
 * current allowed at zero compliance and then shrinks the compliance to fit it. Setting the
 * compliance works the other way round. Ranges are fixed at auto for both current and voltage, so
 * range setters have no effect, and no change event is raised.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.Spa.Functions;

    /// <summary>
    /// Represents the instrumental SMU bias current setting.
    /// </summary>
    public class SmuIStepBiasChannelSetting : SmuIBiasChannelSetting
    {
        /// <summary>
        /// The defaults are a zero source, a compliance of 1.0, a power compliance of 0.0, negative
        /// output mode and auto current ranging.
        /// </summary>
        public SmuIStepBiasChannelSetting(ISetupContext context, Smu smu) : base(context, smu)
        {
            this.wnx = new Command<Wnx>();
            this.wnx.Buffer.Channel = smu.Channel;
            this.wnx.Buffer.OutputMode = Wnx.OutputModes.Negative;
            this.wnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            this.wnx.Buffer.Start = 0.0d;
            this.wnx.Buffer.Stop = this.wnx.Buffer.Start;
            this.wnx.Buffer.Compliance = 1.0d;
            this.wnx.Buffer.PowerCompliance = 0.0d;
        }

        /// <summary>
        /// Builds the same defaults using the channel of x's unit, and then hands off to Adopt to
        /// carry settings over from x.
        /// </summary>
        public SmuIStepBiasChannelSetting(SmuIBiasChannelSetting x) : base(x.ThrowForNull())
        {
            this.wnx = new Command<Wnx>();
            this.wnx.Buffer.Channel = GetUnit(x).Channel;
            this.wnx.Buffer.OutputMode = Wnx.OutputModes.Negative;
            this.wnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            this.wnx.Buffer.Start = 0.0d;
            this.wnx.Buffer.Stop = this.wnx.Buffer.Start;
            this.wnx.Buffer.Compliance = 1.0d;
            this.wnx.Buffer.PowerCompliance = 0.0d;
            SmuBiasChannelSetting.Adopt(this, x);
        }

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(this.Traits, this.ComplianceSetting), ref minimum, ref maximum);
        }

        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current range is looked up from the source value.
            InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(this.Traits, this.SourceSetting), ref minimum, ref maximum);
        }

        protected override bool TestSettingStillness()
        {
            // Stillness is the Cached flag of the single Wnx command.
            return this.wnx.Cached;
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);
            commands.Add(this.wnx);
        }

        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);
            this.wnx.Buffer.Channel = unit.Channel;
            // After moving to the new channel, the source is re-clipped against the new unit's
            // traits before the compliance is fitted to it.
            this.SetSourceInRange(this.SourceSetting);
            this.ConformComplianceToSource();
        }

        protected override int GetOutputOrder()
        {
            // Output order is stored in the buffer's OutputNumber field.
            return this.wnx.Buffer.OutputNumber;
        }

        protected override void SetOutputOrder(int value)
        {
            this.wnx.Buffer.OutputNumber = value;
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
            // The value is reported with auto-ranging resolution because the range is never fixed.
            return this.Traits.CreateAutoRangingIsValue(this.SourceSetting);
        }

        protected override void SetSource(IQualifiedDouble value)
        {
            // The source is clipped before the compliance is conformed, because the compliance
            // limit depends on the stored source.
            this.SetSourceInRange(value.Value);
            this.ConformComplianceToSource();
        }

        protected override IQualifiedDouble[] GetSources()
        {
            return this.Traits.GetTypicalISources();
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

        protected override void SetCompliance(IQualifiedDouble value)
        {
            this.SetComplianceInRange(value.Value);
            // This mirrors SetSource: the compliance is clipped, and then the source is shrunk to
            // what that compliance allows.
            this.ConformSourceToCompliance();
        }

        protected override IQualifiedDouble[] GetCompliances()
        {
            return this.Traits.GetTypicalVCompliances();
        }

        protected override ISmuIsRangePredicate CreateRangePredicate()
        {
            // Unlike the pulsed setting, the range predicate needs no second level.
            return new SmuISpotRangePredicate(this.Traits, SmuIsRanging.IsAuto);
        }

        private double SourceSetting
        {
            get
            {
                return this.wnx.Buffer.Start;
            }

            // Start and Stop are kept equal so the command describes a single constant value.
            set
            {
                this.wnx.Buffer.Start = value;
                this.wnx.Buffer.Stop = value;
            }
        }

        private double ComplianceSetting
        {
            get
            {
                return this.wnx.Buffer.Compliance;
            }

            set
            {
                this.wnx.Buffer.Compliance = value;
            }
        }
        private void SetSourceInRange(double value)
        {
            // The absolute limit is the largest current allowed at zero compliance.
            this.SourceSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIsFor(0.0d));
        }

        private void ConformComplianceToSource()
        {
            // The compliance must stay within the voltage allowed for the present source.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxVsFor(this.SourceSetting));
        }

        private void SetComplianceInRange(double value)
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVsFor(0.0d));
        }

        private void ConformSourceToCompliance()
        {
            // The source must stay within the current allowed at the present compliance.
            this.SourceSetting = InstrumentalSetting.AbsClip(this.SourceSetting, this.Traits.GetMaxIsFor(this.ComplianceSetting));
        }

        /// <summary>
        /// All state lives in this buffer, which is passed to CollectSetting.
        /// </summary>
        private readonly Command<Wnx> wnx;
    }
}
