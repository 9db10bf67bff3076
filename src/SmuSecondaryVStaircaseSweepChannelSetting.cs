/*
 * Holds the settings of a secondary voltage sweep channel with staircase (stepped) output. Four
 * step bias settings (start, stop, step, zero) hold the sweep values, and a power compliance
 * magnitude is kept alongside them. One constructor builds fresh settings and the other copies
 * them from any voltage sweep setting and then adopts its remaining state. ConformToUnit
 * re-assigns all four settings to a unit and re-clips the compliance, and commands are produced
 * through the step setting.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using AttrTools;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.DataModels;

    public class SmuSecondaryVStaircaseSweepChannelSetting : SmuSecondaryVSweepChannelSetting
    {
        /// <summary>
        /// All four bias settings start fresh for the given unit, and the power compliance starts
        /// at 0.
        /// </summary>
        public SmuSecondaryVStaircaseSweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping) : base(context, smu, stepping)
        {
            this.start = new SmuVStepBiasChannelSetting(context, smu);
            this.stop = new SmuVStepBiasChannelSetting(context, smu);
            this.step = new SmuVStepBiasChannelSetting(context, smu);
            this.zero = new SmuVStepBiasChannelSetting(context, smu);
            this.powerCompliance = 0d;
        }

        /// <summary>
        /// Null is rejected before the base constructor runs; each bias setting is rebuilt from the
        /// matching value of the source, which can be a pulsed sweep setting.
        /// </summary>
        public SmuSecondaryVStaircaseSweepChannelSetting(SmuSecondaryVSweepChannelSetting x) : base(x.ThrowForNull())
        {
            this.start = new SmuVStepBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStart(x));
            this.stop = new SmuVStepBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStop(x));
            this.step = new SmuVStepBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVStep(x));
            this.zero = new SmuVStepBiasChannelSetting(SmuSecondaryVSweepChannelSetting.GetVZero(x));
            this.powerCompliance = 0d;

            // Called last, once all four fields have been assigned.
            SmuSecondarySweepChannelSetting.Adopt(this, x);
        }

        protected override SmuBiasChannelSetting Start { get { return this.start; } }
        protected override SmuVBiasChannelSetting VStart { get { return this.start; } }
        protected override SmuBiasChannelSetting Stop { get { return this.stop; } }
        protected override SmuVBiasChannelSetting VStop { get { return this.stop; } }
        protected override SmuBiasChannelSetting Step { get { return this.step; } }
        protected override SmuVBiasChannelSetting VStep { get { return this.step; } }
        protected override SmuBiasChannelSetting Zero { get { return this.zero; } }
        protected override SmuVBiasChannelSetting VZero { get { return this.zero; } }
        /// <summary>
        /// Only the step setting, through StepOn, contributes commands.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands) { this.StepOn(this.step).Collect(commands); }
        
        /// <summary>
        /// The compliance is re-clipped after the re-assignment, because its bound depends on the
        /// current unit's traits.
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
        /// Uses the non-pulsed compliance list, unlike the pulsed sweep variant.
        /// </summary>
        protected override IQualifiedDouble[] GetPowerCompliances() { return this.Traits.GetTypicalPowerCompliances(); }
        protected override double GetStartSetting() { return this.start.Source.Value; }
        protected override double GetStopSetting() { return this.stop.Source.Value; }
        /// <summary>
        /// Stores a magnitude clipped to [0, MaxPower], so -1 becomes 1 before clipping; when
        /// compliance does not apply, the bound is 0 and the result is always 0.
        /// </summary>
        private void SetPowerComplianceInRange(double value) { this.powerCompliance = InstrumentalSetting.Clip(System.Math.Abs(value), 0d, this.Traits.PowerComplianceApplicable ? this.Traits.MaxPower : 0d); }

        private SmuVStepBiasChannelSetting start;
        private SmuVStepBiasChannelSetting stop;
        private SmuVStepBiasChannelSetting step;
        private SmuVStepBiasChannelSetting zero;
        /// <summary>
        /// Stays non-negative, because every write is clipped.
        /// </summary>
        private double powerCompliance;
    }
}
