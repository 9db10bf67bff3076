/*
 * Holds the settings of a secondary voltage sweep channel with pulsed output. Four pulse bias
 * settings (start, stop, step, zero) hold the sweep values, and a power compliance magnitude is
 * kept alongside them. One constructor builds fresh settings and the other copies them from any
 * voltage sweep setting and then adopts its remaining state. The pulse base is stored on the step
 * setting and copied into the other three. Whenever start or stop signals a pulse change, the base
 * is forced to 0 if the sweep crosses zero beyond the bipolar pulse limit. ConformToUnit
 * re-assigns all four settings to a unit and re-clips the compliance.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using System.Collections.Generic;
    using AttrTools;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.DataModels;

    public class SmuSecondaryVPulseSweepChannelSetting : SmuSecondaryVSweepChannelSetting, ISmuPulseOutputSetting
    {
        public SmuSecondaryVPulseSweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping) : base(context, smu, stepping)
        {
            this.start = new SmuVPulseBiasChannelSetting(context, smu);
            // Only start and stop are watched, because the zero-base test reads only their source
            // values.
            this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.stop = new SmuVPulseBiasChannelSetting(context, smu);
            this.stop.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.step = new SmuVPulseBiasChannelSetting(context, smu);
            this.zero = new SmuVPulseBiasChannelSetting(context, smu);
            this.powerCompliance = 0d;
        }

        /// <summary>
        /// Null is rejected before the base constructor sees the argument; each bias setting is
        /// built from the matching value of the source setting.
        /// </summary>
        public SmuSecondaryVPulseSweepChannelSetting(SmuSecondaryVSweepChannelSetting x) : base(x.ThrowForNull())
        {
            this.start = new SmuVPulseBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStart(x));
            this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.stop = new SmuVPulseBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStop(x));
            this.stop.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.step = new SmuVPulseBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStep(x));
            this.zero = new SmuVPulseBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVZero(x));
            this.powerCompliance = 0d;

            // Called last, once all four fields have been assigned.
            SmuSecondarySweepChannelSetting.Adopt(this, x);
        }

        /// <summary>
        /// The setter rejects null and then goes through the same zero-base check as SetPulseBase.
        /// </summary>
        IQualifiedDouble ISmuPulseBaseSetting.PulseBase { get { return this.GetPulseBase(); } set { this.SetPulseBase(value.ThrowForNull()); } }
        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases { get { return this.GetPulseBases(); } }
        /// <summary>
        /// Subscribers are attached to start and stop only, so changes on step or zero raise
        /// nothing; remove detaches in the reverse order.
        /// </summary>
        public event EventHandler PulseSet
        {
            add
            {
                this.start.PulseSet += value;
                this.stop.PulseSet += value;
            }

            remove
            {
                this.stop.PulseSet -= value;
                this.start.PulseSet -= value;
            }
        }

        /// <summary>
        /// Pulse timing is chosen from the start setting's current compliance only.
        /// </summary>
        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing { get { return this.Traits.GetPulseTimingForICompliance(this.start.Compliance.Value).Value; } }

        /// <summary>
        /// A new PulsedSmuTraits wrapper around the base traits is created on every access, so
        /// pulsed limits are used throughout this class.
        /// </summary>
        protected override SmuTraits Traits { get { return new PulsedSmuTraits(base.Traits); } }
        protected override SmuBiasChannelSetting Start { get { return this.start; } }
        protected override SmuVBiasChannelSetting VStart { get { return this.start; } }
        protected override SmuBiasChannelSetting Stop { get { return this.stop; } }
        protected override SmuVBiasChannelSetting VStop { get { return this.stop; } }
        protected override SmuBiasChannelSetting Step { get { return this.step; } }
        protected override SmuVBiasChannelSetting VStep { get { return this.step; } }
        protected override SmuBiasChannelSetting Zero { get { return this.zero; } }
        protected override SmuVBiasChannelSetting VZero { get { return this.zero; } }
        /// <summary>
        /// Commands are produced by the step setting through StepOn, not by start, stop or zero.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands) { this.StepOn(this.step).Collect(commands); }

        /// <summary>
        /// Power compliance is re-clipped after the re-assignment, because its upper bound comes
        /// from the traits of the current unit.
        /// </summary>
        protected override void ConformToUnit(Smu unit)
        {
            this.start.Assign(unit);
            this.stop.Assign(unit);
            this.step.Assign(unit);
            this.zero.Assign(unit);
            this.SetPowerComplianceInRange(this.powerCompliance);
        }

        protected override IQualifiedDouble CreateAutoRangingStep() { return this.Traits.CreateAutoRangingVsValue(0d); }
        protected override IQualifiedDouble GetPowerCompliance() { return SetupIntrinsic.CreatePwrCmp(this.Unit, this.powerCompliance); }
        protected override void SetPowerCompliance(IQualifiedDouble value) { this.SetPowerComplianceInRange(value.Value); }
        /// <summary>
        /// Offers the pulsed compliance list, where the staircase variant offers the non-pulsed
        /// one.
        /// </summary>
        protected override IQualifiedDouble[] GetPowerCompliances() { return this.Traits.GetTypicalPulsedPowerCompliances(); }
        protected IQualifiedDouble GetPulseBase() { return this.StepPulseBase.PulseBase; }
        /// <summary>
        /// While the zero-base condition holds, the requested value is ignored and 0 is stored
        /// instead.
        /// </summary>
        protected void SetPulseBase(IQualifiedDouble value) { this.SetPulseBaseInRange(this.PredicateZeroPulseBaseCondition() ? 0d : value.Value); }
        /// <summary>
        /// When the zero-base condition holds, 0 is the only choice offered.
        /// </summary>
        protected IQualifiedDouble[] GetPulseBases() { return this.PredicateZeroPulseBaseCondition() ? new IQualifiedDouble[] { InstrumentalSetting.Qualify(0d, 0d) } : this.Traits.GetTypicalVPulseBases(); }
        protected override double GetStartSetting() { return this.start.Source.Value; }
        protected override double GetStopSetting() { return this.stop.Source.Value; }
        private ISmuPulseBaseSetting StartPulseBase { get { return this.start; } }
        private ISmuPulseBaseSetting StopPulseBase { get { return this.stop; } }
        private ISmuPulseBaseSetting StepPulseBase { get { return this.step; } }
        private ISmuPulseBaseSetting ZeroPulseBase { get { return this.zero; } }

        /// <summary>
        /// The step setting is the master copy: the new base is qualified with its existing
        /// resolution, the step source is conformed to the sweep range, and then stop, start and
        /// zero receive the step base as it stands after that call.
        /// </summary>
        private void SetPulseBaseInRange(double value)
        {
            this.StepPulseBase.PulseBase = InstrumentalSetting.Qualify(value, this.StepPulseBase.PulseBase.Resolution);
            this.ConformStepSourceToSweepRange();
            this.StopPulseBase.PulseBase = this.StepPulseBase.PulseBase;
            this.StartPulseBase.PulseBase = this.StepPulseBase.PulseBase;
            this.ZeroPulseBase.PulseBase = this.StepPulseBase.PulseBase;
        }

        /// <summary>
        /// Stores a magnitude, so -0.5 becomes 0.5 before clipping to [0, MaxPulsedPower]; if the
        /// traits say compliance does not apply, the upper bound is 0 and the result is always 0.
        /// </summary>
        private void SetPowerComplianceInRange(double value) { this.powerCompliance = InstrumentalSetting.Clip(System.Math.Abs(value), 0d, this.Traits.PowerComplianceApplicable ? this.Traits.MaxPulsedPower : 0d); }
        /// <summary>
        /// Runs after start or stop is changed and leaves the base alone unless the condition
        /// holds.
        /// </summary>
        private void AdjustPulseBaseToPulsePeakPolarities() { if (this.PredicateZeroPulseBaseCondition()) this.SetPulseBaseInRange(0d); }
        private void AdjustPulseBaseToPulsePeakPolarities(object sender, EventArgs args) { this.AdjustPulseBaseToPulsePeakPolarities(); }
        /// <summary>
        /// True only when start and stop have opposite signs and the magnitude of their AbsMax
        /// exceeds MaxBipolarPulsedVs; start 2 and stop 5 never qualify, and a 0 at either end
        /// never qualifies, because the product is then not negative.
        /// </summary>
        private bool PredicateZeroPulseBaseCondition() { return this.start.Source.Value * this.stop.Source.Value < 0d && System.Math.Abs(InstrumentalSetting.AbsMax(this.start.Source.Value, this.stop.Source.Value)) > this.Traits.MaxBipolarPulsedVs; }

        private SmuVPulseBiasChannelSetting start;
        private SmuVPulseBiasChannelSetting stop;
        private SmuVPulseBiasChannelSetting step;
        private SmuVPulseBiasChannelSetting zero;
        /// <summary>
        /// Always a non-negative value, because every write goes through SetPowerComplianceInRange.
        /// </summary>
        private double powerCompliance;
    }
}
