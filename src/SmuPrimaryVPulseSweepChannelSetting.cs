/*
 * Keeps the voltage-pulse sweep settings of one SMU channel in a single Mcpwnx command buffer:
 * channel, V-force mode, auto ranging, pulse base, start and stop peaks, current compliance and
 * power compliance. Each public setter follows the same pattern. It builds a snapshot command from
 * the buffer, clips the new value to the pulsed traits, re-conforms the related values to it, and
 * then raises PulseSet if the buffer differs from the snapshot. CollectSetting hands the buffer,
 * or a gain-scaled interlaced command, to the command list for each interlace and duplex pass.
 */
using Agilent.B1500.DataModels;
using System;
using System.Collections.Generic;
using I = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Mbr = Agilent.B1500.Instrumentation.Models.Generic.Intrinsics.MbrIntegralAsciiCommandParameter;
using P = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    // "SMU"の"Primary"の"V-SWEEP"の"Ch"に対する設定

    /// <summary>
    /// SMUのパルス出力に関して指定チャネルに対する設定を提供するクラス
    /// </summary>
    public class SmuPrimaryVPulseSweepChannelSetting : SmuPrimaryVSweepChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
    {
        /// <summary>
        /// Defaults for the pulse-specific values; the other defaults come from the non-pulsed
        /// V-sweep setting.
        /// </summary>
        public class Default : SmuPrimaryVSweepChannelSetting.Default
        {
            public const double PulseBase = 0;
        }

        #region Constructor.
        // [[ Constructor ]]

        /// <summary>
        /// 初期値を指定してインスタンスを生成する
        /// </summary>
        /// <param name="context">セットアップコンテキスト</param>
        /// <param name="smu">接続しているSMUプリミティブ</param>
        /// <param name="stepping">ステップ型の属性インターフェース</param>
        public SmuPrimaryVPulseSweepChannelSetting(P.ISetupContext context, P.Smu smu, ISmuSweepPredicate stepping) :
            base(context, smu, stepping)
        {
            // The constructor seeds the buffer with the defaults and the SMU's channel, fixed to
            // V-force with auto V ranging.
            this.mcpwnx = new Command<I.Mcpwnx>();

            this.mcpwnx.Buffer.Channel = smu.Channel;
            this.mcpwnx.Buffer.OutputMode = I.Mcpwnx.OutputModes.Vforce;
            this.mcpwnx.Buffer.RangingCode = I.SmuVsRanging.VsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = Default.PulseBase;
            this.mcpwnx.Buffer.Start = Default.Start;
            this.mcpwnx.Buffer.Stop = Default.Stop;
            this.mcpwnx.Buffer.Compliance = Default.Compliance;
            this.mcpwnx.Buffer.PowerCompliance = Default.PowerCompliance;
            // interlaced starts out built from the primary buffer, so the first CollectSetting
            // comparisons have a defined baseline.
            this.interlaced = new Command<I.Mcpwnx>(this.mcpwnx);

            // pulseSet is given an initial handler so that OnPulseSet can invoke it without a null
            // check.
            this.pulseSet = Fallback;
        }

        /// <summary>
        /// 既存インスタンスの複製オブジェクトを生成する
        /// </summary>
        /// <param name="setting">複製元となるインスタンス</param>
        public SmuPrimaryVPulseSweepChannelSetting(SmuPrimaryVSweepChannelSetting setting) :
            base(Typesafe.ThrowForNull(setting))
        {
            this.mcpwnx = new Command<I.Mcpwnx>();

            // The channel comes from the source setting's unit before Adopt applies that setting's
            // values to this instance.
            this.mcpwnx.Buffer.Channel = GetUnit(setting).Channel;
            this.mcpwnx.Buffer.OutputMode = I.Mcpwnx.OutputModes.Vforce;
            this.mcpwnx.Buffer.RangingCode = I.SmuVsRanging.VsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = Default.PulseBase;
            this.mcpwnx.Buffer.Start = Default.Start;
            this.mcpwnx.Buffer.Stop = Default.Stop;
            this.mcpwnx.Buffer.Compliance = Default.Compliance;
            this.mcpwnx.Buffer.PowerCompliance = Default.PowerCompliance;
            this.interlaced = new Command<I.Mcpwnx>(this.mcpwnx);

            this.pulseSet = Fallback;

            Adopt(this, setting);
        }
        #endregion

        #region ISmuPulseBaseSetting

        /// <summary>
        /// This interface view goes through the same quantizing getter and clipping setter as the
        /// protected members, and rejects null.
        /// </summary>
        IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            get { return this.GetPulseBase(); }
            set { this.SetPulseBase(Typesafe.ThrowForNull(value)); }
        }

        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        {
            // The offered pulse-base choices are the typical values from the pulsed traits.
            get { return Traits.GetTypicalVPulseBases(); }
        }

        #endregion

        #region Event

        /// <summary>
        /// 変数値が設定されたときに発生するイベントを定義する
        /// </summary>
        public event EventHandler PulseSet
        {
            // The handler is combined into the field that OnPulseSet invokes.
            add { this.pulseSet += value; }
            remove { this.pulseSet -= value; }
        }

        #endregion

        #region ISmuPulseOutputSetting

        /// <summary>
        /// パルスの出力タイミングを取得する
        /// </summary>
        I.SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            // The timing depends on the current compliance setting. Value is read directly, so the
            // traits must return a timing for that compliance.
            get { return Traits.GetPulseTimingForICompliance(ComplianceSetting).Value; }
        }
        #endregion

        #region Protected & Private Override Methods

        protected override P.SmuTraits Traits
        {
            // Every read wraps a fresh PulsedSmuTraits around the base traits, so each limit here
            // is a pulsed limit.
            get { return new P.PulsedSmuTraits(base.Traits); }
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        { // [[ 設定値配信 ]]
            base.CollectSetting(commands);

            ISweepSetting sweeping = this.stepping.PredicateSweepSetting();
            IIndexer interlacing = sweeping.Interlacing;
            IIndexer duplex = sweeping.Duplex;
            double gain = sweeping.Gain;

            // When there is only one interlace by duplex pass, or the buffer is not cached while
            // duplex index is 0, the primary buffer itself is sent.
            if (interlacing.Count * duplex.Count == 1 || !TestDuplexStillness(this.mcpwnx, duplex))
            {
                // interlaced is re-based on the primary buffer, with its cache cleared, only when
                // their contents have diverged.
                if (!this.mcpwnx.BufferEquals(this.interlaced))
                    this.interlaced = new Command<I.Mcpwnx>(this.mcpwnx.ClearCache());

                commands.Add(this.mcpwnx);
                return;
            }

            if (interlacing.Index == 0)
            {
                // On the first interlace pass with several duplex passes, a gain-scaled command is
                // sent. With a single duplex pass, interlaced is rebuilt only if it differs from
                // the buffer, and the existing object is reused otherwise.
                commands.Add(duplex.Count != 1 ? this.interlaced = Magnify(this.mcpwnx, gain)
                    : !this.interlaced.BufferEquals(this.mcpwnx) ? this.interlaced = new Command<I.Mcpwnx>(this.mcpwnx)
                    : this.interlaced);

                return;
            }

            // Later interlace passes scale every voltage by gain. For example, gain 2 with base 0,
            // start 1 and stop 5 gives 0, 2 and 10 before PredicateInterlacedRange narrows start
            // and stop.
            double pulseBase = gain * this.mcpwnx.Buffer.PulseBase;
            double start = gain * this.mcpwnx.Buffer.Start;
            double stop = gain * this.mcpwnx.Buffer.Stop;
            PredicateInterlacedRange(ref start, ref stop);

            // Each scaled value is quantized to the resolution of the range chosen for it. The
            // pulse base uses the larger-magnitude peak, so it shares the range that covers both
            // peaks.
            this.interlaced.Buffer.PulseBase = InstrumentalSetting.Qualify(pulseBase, PredicateVsRange(pulseBase, InstrumentalSetting.AbsMax(start, stop)).Resolution).Value;
            this.interlaced.Buffer.Start = InstrumentalSetting.Qualify(start, PredicateVsRange(pulseBase, start).Resolution).Value;
            this.interlaced.Buffer.Stop = InstrumentalSetting.Qualify(stop, PredicateVsRange(pulseBase, stop).Resolution).Value;

            commands.Add(this.interlaced);
        }

        /// <summary>
        /// This mirrors the later-pass arithmetic of CollectSetting without touching interlaced, so
        /// the reported range matches what will be sent.
        /// </summary>
        protected override void PredicateInterlacedSweepRange(out double start, out double stop)
        {
            ISweepSetting sweeping = this.stepping.PredicateSweepSetting();
            double gain = sweeping.Gain;
            start = gain * this.mcpwnx.Buffer.Start;
            stop = gain * this.mcpwnx.Buffer.Stop;

            // On interlace index 0 the gain-scaled values are returned without narrowing or
            // quantization.
            if (sweeping.Interlacing.Index > 0)
            {
                PredicateInterlacedRange(ref start, ref stop);

                double pulseBase = gain * this.mcpwnx.Buffer.PulseBase;
                start = InstrumentalSetting.Qualify(start, PredicateVsRange(pulseBase, start).Resolution).Value;
                stop = InstrumentalSetting.Qualify(stop, PredicateVsRange(pulseBase, stop).Resolution).Value;
            }
        }

        /// <summary>
        /// The setting counts as still when the buffer is cached or the duplex pass is not the
        /// first.
        /// </summary>
        protected override bool TestSettingStillness()
        {
            return TestDuplexStillness(this.mcpwnx, this.stepping.PredicateSweepSetting().Duplex);
        }

        protected override void ConformToUnit(P.Smu unit)
        {
            base.ConformToUnit(unit);
            this.mcpwnx.Buffer.Channel = unit.Channel;

            // The snapshot is taken after the channel change, so a new channel alone does not
            // raise PulseSet.
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(this.mcpwnx);

            // Values are re-clipped in dependency order for the new unit: power compliance,
            // compliance, peaks, peak polarity and then pulse base, because each later limit reads
            // the earlier ones.
            SetPowerComplianceInRange(this.PowerComplianceSetting);
            SetComplianceInRange(this.ComplianceSetting);
            SetStartInRange(this.StartSetting);
            SetStopInRange(this.StopSetting);

            ArrangePulsePeakPolarity();
            SetPulseBaseInRange(this.PulseBaseSetting);

            // Pulse base and compliance are finally tied to both peaks, since either peak may now
            // bound them.
            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            ConformComplianceToStart();
            ConformComplianceToStop();

            OnPulseSet(x);
        }

        protected override int GetOutputOrder()
        {
            return this.mcpwnx.Buffer.OutputOrder;
        }

        protected override void SetOutputOrder(int value)
        {
            this.mcpwnx.Buffer.OutputOrder = value;
        }

        /// <summary>
        /// The sweep range is fixed to auto V ranging; SetSweepRange ignores its argument, and the
        /// range set offers only that entry.
        /// </summary>
        protected override IDescriptor GetSweepRange()
        {
            return I.SmuVsRanging.VsAuto;
        }

        protected override void SetSweepRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetSweepRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(I.SmuVsRanging.VsAuto.Name);
        }

        /// <summary>
        /// Start is quantized by the range for the pulse base and start itself, not for the larger
        /// peak.
        /// </summary>
        protected override IQualifiedDouble GetStart()
        {
            return InstrumentalSetting.Qualify(this.StartSetting, PredicateVsRange(this.PulseBaseSetting, this.StartSetting).Resolution);   // startの大きさで調べないと.
        }

        protected override void SetStart(IQualifiedDouble value)
        {
            // Snapshot for change detection in OnPulseSet.
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(this.mcpwnx);

            SetStartInRange(value.Value);

            // A new start can create opposite peak polarities beyond the bipolar limit, so
            // polarity is fixed first and the pulse base is re-clipped, because its limit depends
            // on the signs of the peaks.
            ArrangePulsePeakPolarity();
            SetPulseBaseInRange(this.PulseBaseSetting);

            // Only the start-related constraints are re-applied; stop is not re-checked against
            // the new start.
            ConformPulseBaseToStart();
            ConformComplianceToPulseBase();
            ConformComplianceToStart();

            OnPulseSet(x);
        }

        protected override IQualifiedDouble[] GetStarts()
        {
            return Traits.GetTypicalVPulsePeaks();
        }

        protected override IQualifiedDouble GetStop()
        {
            return InstrumentalSetting.Qualify(this.StopSetting, PredicateVsRange(this.PulseBaseSetting, StopSetting).Resolution);
        }

        protected override void SetStop(IQualifiedDouble value)
        {
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(this.mcpwnx);

            SetStopInRange(value.Value);

            ArrangePulsePeakPolarity();
            SetPulseBaseInRange(this.PulseBaseSetting);

            ConformPulseBaseToStop();
            ConformComplianceToPulseBase();
            ConformComplianceToStop();

            OnPulseSet(x);
        }

        protected override IQualifiedDouble[] GetStops()
        {
            return Traits.GetTypicalVPulsePeaks();
        }

        protected override IQualifiedDouble CreateAutoRangingStep()
        {
            return Traits.CreateAutoRangingVsValue(0);
        }

        /// <summary>
        /// Returns count steps of the resolution for a zero peak; for example, count 3 with
        /// resolution r gives 3r, qualified at r.
        /// </summary>
        protected override IQualifiedDouble CreateSource(int count)
        {
            double resolution = PredicateVsRange(this.PulseBaseSetting, 0).Resolution;
            return InstrumentalSetting.Qualify(resolution * count, resolution);
        }

        protected override IDescriptor GetComplianceRange()
        {
            return I.SmuImRanging.ImAuto;
        }

        /// <summary>
        /// Compliance ranging is fixed to auto current measurement ranging, so this setter ignores
        /// its argument.
        /// </summary>
        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(I.SmuImRanging.ImAuto.Name);
        }

        /// <summary>
        /// The compliance is reported as an auto-ranging pulsed current value built from the raw
        /// setting.
        /// </summary>
        protected override IQualifiedDouble GetCompliance()
        {
            return Traits.CreateAutoRangingPulsedIsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// Compliance first passes its own limits, then tightens pulse base and, when power
        /// compliance is 0, the two peaks.
        /// </summary>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(this.mcpwnx);

            SetComplianceInRange(value.Value);

            ConformPulseBaseToCompliance();
            ConformStartToCompliance();
            ConformStopToCompliance();

            OnPulseSet(x);
        }

        protected override IQualifiedDouble[] GetCompliances()
        {
            return Traits.GetTypicalPulsedICompliances();
        }

        protected override IQualifiedDouble GetPowerCompliance()
        {
            return P.SetupIntrinsic.CreatePwrCmp(Unit, this.PowerComplianceSetting);
        }

        /// <summary>
        /// This setter takes no snapshot, so a change here does not raise PulseSet. Only the
        /// compliance is re-conformed to the peaks, and those conform steps act only while power
        /// compliance is 0.
        /// </summary>
        protected override void SetPowerCompliance(IQualifiedDouble value)
        {
            SetPowerComplianceInRange(value.Value);

            ConformComplianceToStart();
            ConformComplianceToStop();
        }

        protected override IQualifiedDouble[] GetPowerCompliances()
        {
            return Traits.GetTypicalPulsedPowerCompliances();
        }

        protected IQualifiedDouble GetPulseBase()
        {
            // The pulse base is quantized to the range of itself and the larger-magnitude peak,
            // matching SetPulseBaseInRange.
            return InstrumentalSetting.Qualify(this.PulseBaseSetting, PredicateVsRange(this.PulseBaseSetting, Math.Max(Math.Abs(this.StartSetting), Math.Abs(this.StopSetting))).Resolution);
        }

        protected void SetPulseBase(IQualifiedDouble value)
        {
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(this.mcpwnx);

            SetPulseBaseInRange(value.Value);

            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            // Compliance is re-limited by the new pulse base after the base has been conformed to
            // both peaks.
            ConformComplianceToPulseBase();

            OnPulseSet(x);
        }

        protected override double GetStartSetting()
        {
            return this.StartSetting;
        }

        protected override double GetStopSetting()
        {
            return this.StopSetting;
        }

        protected override double GetComplianceSetting()
        {
            return this.ComplianceSetting;
        }

        /// <summary>
        /// Without power compliance, the range predicate considers base, start and stop. With power
        /// compliance it considers the pulse base only.
        /// </summary>
        protected override P.ISmuVsRangePredicate CreateRangePredicate()
        {
            return PowerComplianceSetting == 0
                ? (P.ISmuVsRangePredicate)new P.SmuVPulseSweepRangePredicate(Traits, I.SmuVsRanging.VsAuto, this.PulseBaseSetting, this.StartSetting, this.StopSetting)
                : new P.SmuVPulseSpotRangePredicate(Traits, I.SmuVsRanging.VsAuto, this.PulseBaseSetting);
        }
        #endregion

        #region Private Property.

        /// <summary>
        /// These properties read and write the command buffer directly, so every setting lives in
        /// one place, the command that is sent.
        /// </summary>
        private double PulseBaseSetting
        {
            get { return this.mcpwnx.Buffer.PulseBase; }
            set { this.mcpwnx.Buffer.PulseBase = value; }
        }

        private double StartSetting
        {
            get { return this.mcpwnx.Buffer.Start; }
            set { this.mcpwnx.Buffer.Start = value; }
        }

        private double StopSetting
        {
            get { return this.mcpwnx.Buffer.Stop; }
            set { this.mcpwnx.Buffer.Stop = value; }
        }

        private double ComplianceSetting
        {
            get { return this.mcpwnx.Buffer.Compliance; }
            set { this.mcpwnx.Buffer.Compliance = value; }
        }

        private double PowerComplianceSetting
        {
            get { return this.mcpwnx.Buffer.PowerCompliance; }
            set { this.mcpwnx.Buffer.PowerCompliance = value; }
        }
        #endregion

        #region Private Methods.

        /// <summary>
        /// The event fires only when the buffer differs from the snapshot x, so setting a value
        /// that clips back to the current one raises nothing.
        /// </summary>
        private void OnPulseSet(Command<I.Mcpwnx> x)
        {
            if (!this.mcpwnx.BufferEquals(x))
                this.pulseSet(this, EventArgs.Empty);
        }

        private I.SmuVsRange PredicateVsRange(double pulseBase, double pulsePeak)
        {
            try
            {
                // With power compliance set, the range follows the two arguments. Without it the
                // arguments are ignored, and the range covers the largest magnitude of base, start
                // and stop. For example, base 1, start -3 and stop 2 use 3.
                return this.PowerComplianceSetting != 0
                    ? Traits.GetVsRange(I.SmuVsRanging.VsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak)))
                    : Traits.GetVsRange(I.SmuVsRanging.VsAuto, Math.Max(Math.Abs(this.PulseBaseSetting), Math.Max(Math.Abs(this.StartSetting), Math.Abs(this.StopSetting))));
            }
            catch
            { return Traits.GetVsRange(I.SmuVsRanging.VsAuto, Traits.GetMaxVsFor(0)); }
        }

        private void SetPulseBaseInRange(double value)
        {
            // When the peaks have opposite signs (start times stop below 0), the base is limited
            // by the bipolar pulsed maximum. Otherwise it is limited by the zero-compliance
            // pulse-base maximum.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(value, this.StartSetting * this.StopSetting < 0 ? Traits.MaxBipolarPulsedVs : Traits.GetMaxVPulseBaseForICompliance(0));
            // The clipped base is then quantized to the resolution of the range that covers it and
            // the larger peak.
            this.PulseBaseSetting = InstrumentalSetting.Qualify(this.PulseBaseSetting, PredicateVsRange(this.PulseBaseSetting, Math.Max(Math.Abs(this.StartSetting), Math.Abs(this.StopSetting))).Resolution).Value;
        }

        /// <summary>
        /// The base is clipped to what this peak allows. If base and peak then have opposite signs
        /// and the larger magnitude exceeds the bipolar limit, the base's sign is flipped so both
        /// share one polarity.
        /// </summary>
        private void ConformPulseBaseTo(double pulsePeak)
        {
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, Traits.GetMaxVPulseBaseForVPulsePeak(pulsePeak));

            if (this.PulseBaseSetting * pulsePeak < 0 && Math.Abs(InstrumentalSetting.AbsMax(this.PulseBaseSetting, pulsePeak)) > Traits.MaxBipolarPulsedVs)
                this.PulseBaseSetting *= -1;
        }

        /// <summary>
        /// Compliance is limited by the maximum current the traits allow at this peak voltage.
        /// </summary>
        private void ConformComplianceTo(double pulsePeak)
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, Traits.GetMaxIComplianceForVPulsePeak(pulsePeak));
        }

        /// <summary>
        /// A peak is first clipped to the zero-compliance maximum and then quantized, so the range
        /// is chosen from the clipped value.
        /// </summary>
        private void SetStartInRange(double value)
        {
            this.StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVPulsePeakForICompliance(0));
            this.StartSetting = InstrumentalSetting.Qualify(this.StartSetting, PredicateVsRange(this.PulseBaseSetting, this.StartSetting).Resolution).Value;
        }

        private void ConformPulseBaseToStart()
        {
            this.ConformPulseBaseTo(this.StartSetting);
        }

        /// <summary>
        /// Peak-driven compliance limits apply only while power compliance is 0; the stop variant
        /// follows the same rule.
        /// </summary>
        private void ConformComplianceToStart()
        {
            if (this.PowerComplianceSetting == 0)
                this.ConformComplianceTo(this.StartSetting);
        }

        private void SetStopInRange(double value)
        {
            this.StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVPulsePeakForICompliance(0));
            this.StopSetting = InstrumentalSetting.Qualify(this.StopSetting, PredicateVsRange(this.PulseBaseSetting, this.StopSetting).Resolution).Value;
        }

        private void ConformPulseBaseToStop()
        {
            this.ConformPulseBaseTo(this.StopSetting);
        }

        private void ConformComplianceToStop()
        {
            if (this.PowerComplianceSetting == 0)
                this.ConformComplianceTo(this.StopSetting);
        }

        /// <summary>
        /// This limit is applied regardless of power compliance.
        /// </summary>
        private void ConformComplianceToPulseBase()
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, Traits.GetMaxIComplianceForVPulseBase(this.PulseBaseSetting));
        }

        /// <summary>
        /// Compliance must satisfy both the zero-base and the zero-peak current limits, applied one
        /// after the other.
        /// </summary>
        private void SetComplianceInRange(double value)
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, Traits.GetMaxIComplianceForVPulseBase(0)), Traits.GetMaxIComplianceForVPulsePeak(0));
        }

        private void ConformPulseBaseToCompliance()
        {
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, Traits.GetMaxVPulseBaseForICompliance(this.ComplianceSetting));
        }

        /// <summary>
        /// Peaks are clipped by the compliance-dependent maximum only when power compliance is 0,
        /// as in the stop variant.
        /// </summary>
        private void ConformStartToCompliance()
        {
            if (this.PowerComplianceSetting == 0)
                this.StartSetting = InstrumentalSetting.AbsClip(this.StartSetting, Traits.GetMaxVPulsePeakForICompliance(this.ComplianceSetting));
        }

        private void ConformStopToCompliance()
        {
            if (this.PowerComplianceSetting == 0)
                this.StopSetting = InstrumentalSetting.AbsClip(this.StopSetting, Traits.GetMaxVPulsePeakForICompliance(this.ComplianceSetting));
        }

        /// <summary>
        /// The sign is dropped and the value clamped to between 0 and the pulsed power maximum.
        /// When power compliance is not applicable, the value is always forced to 0, which also
        /// selects the non-power branches elsewhere.
        /// </summary>
        private void SetPowerComplianceInRange(double value)
        {
            this.PowerComplianceSetting = InstrumentalSetting.Clip(Math.Abs(value), 0, Traits.PowerComplianceApplicable ? Traits.MaxPulsedPower : 0);
        }

        /// <summary>
        /// Opposite-sign peaks are allowed only within the bipolar limit. Beyond it, the
        /// smaller-magnitude peak is set to 0.
        /// </summary>
        private void ArrangePulsePeakPolarity()
        {
            if (this.StartSetting * this.StopSetting >= 0) // Peak指定値が逆極性になっていない.
                return;

            if (Math.Abs(InstrumentalSetting.AbsMax(this.StartSetting, this.StopSetting)) <= Traits.MaxBipolarPulsedVs) // 逆極性でもバイポーラの上限を超えていない.
                return;

            // For example, if start is -3, stop is 8, and 8 exceeds the limit, start becomes 0. On
            // equal magnitudes, stop is zeroed.
            if (Math.Abs(this.StartSetting) < Math.Abs(this.StopSetting))
                StartSetting = 0;
            else
                StopSetting = 0;
        }

        /// <summary>
        /// True when the command is already cached or this is not the first duplex pass.
        /// </summary>
        private static bool TestDuplexStillness(Command<I.Mcpwnx> mcpwnx, IIndexer duplex)
        {
            return mcpwnx.Cached || duplex.Index != 0;
        }

        /// <summary>
        /// Returns a new command built from the source, with base, start and stop multiplied by
        /// gain; the source buffer is left unscaled.
        /// </summary>
        private static Command<I.Mcpwnx> Magnify(Command<I.Mcpwnx> mcpwnx, double gain)
        {
            Command<I.Mcpwnx> x = new Command<I.Mcpwnx>(mcpwnx);

            x.Buffer.PulseBase *= gain;
            x.Buffer.Start *= gain;
            x.Buffer.Stop *= gain;

            return x;
        }
        #endregion

        #region Field.

        /// <summary>
        /// mcpwnx is the primary buffer edited by all setters; interlaced is the command sent on
        /// interlaced passes, and it is rebuilt or rescaled by CollectSetting.
        /// </summary>
        private Command<I.Mcpwnx> mcpwnx;
        private Command<I.Mcpwnx> interlaced;
        private EventHandler pulseSet;
        #endregion
    }
}
