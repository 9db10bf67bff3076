/*
 * Keeps a pulsed voltage-source setting for one SMU channel in a single Mcpwnx command. Its
 * PulseBase, Start/Stop and Compliance fields are the only stored levels, and the private
 * PulseBaseSetting, PulsePeakSetting and ComplianceSetting properties read and write them. Each
 * public setter follows the same order: build a command from mcpwnx before changing anything,
 * bound the value that was set, conform the other levels to it through the limits in Traits, then
 * call OnPulseSet, which raises PulseSet only when the buffer differs. CollectSetting hands the
 * command on, and TestSettingStillness reports its Cached state.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using System.Collections.Generic;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

    /// <summary>
    /// <see cref="ISmuIntegratedSetting"/>の実装。
    /// </summary>
    public class SmuVPulseBiasChannelSetting : SmuVBiasChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
    {
        /// <summary>
        /// Holds this channel's pulse base, peak (Start and Stop), compliance, ranging code and
        /// output order; every level getter and setter in this class goes through its buffer.
        /// </summary>
        private Command<Mcpwnx> mcpwnx;

        /// <summary>
        /// Delegate behind the PulseSet event; it starts with InstrumentalSetting.Fallback as its
        /// handler, and OnPulseSet invokes it.
        /// </summary>
        private EventHandler pulseSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVPulseBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="context">コンテキスト。</param>
        /// <param name="smu"><see cref="Smu"/>インスタンス。</param>
        public SmuVPulseBiasChannelSetting(ISetupContext context, Smu smu)
            : base(context, smu)
        {
            // Defaults: voltage output, auto ranging, base and peak both 0 with Stop kept equal to
            // Start, and a current compliance of 0.1E-3.
            this.mcpwnx = new Command<Mcpwnx>();
            this.mcpwnx.Buffer.Channel = smu.Channel;
            this.mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.Voltage;
            this.mcpwnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = 0.0;
            this.mcpwnx.Buffer.Start = 0.0;
            this.mcpwnx.Buffer.Stop = this.mcpwnx.Buffer.Start;
            this.mcpwnx.Buffer.Compliance = 0.1E-3;
            this.mcpwnx.Buffer.PowerCompliance = 0.0;

            this.pulseSet = InstrumentalSetting.Fallback;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVPulseBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="x"><see cref="SmuVPulseBiasChannelSetting"/>インスタンス。</param>
        public SmuVPulseBiasChannelSetting(SmuVBiasChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            // Same defaults as the other constructor, except that the channel comes from the unit
            // of x through GetUnit.
            this.mcpwnx = new Command<Mcpwnx>();
            this.mcpwnx.Buffer.Channel = GetUnit(x).Channel;
            this.mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.Voltage;
            this.mcpwnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
            this.mcpwnx.Buffer.PulseBase = 0.0;
            this.mcpwnx.Buffer.Start = 0.0;
            this.mcpwnx.Buffer.Stop = this.mcpwnx.Buffer.Start;
            this.mcpwnx.Buffer.Compliance = 0.1E-3;
            this.mcpwnx.Buffer.PowerCompliance = 0.0;

            this.pulseSet = InstrumentalSetting.Fallback;

            // Adopt is called only after mcpwnx and pulseSet are set, so any override it reaches
            // finds the command ready.
            SmuBiasChannelSetting.Adopt(this, x);
        }

        /// <summary>
        /// Gets or sets パルス ベース レベル。
        /// </summary>
        IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            // The getter qualifies the stored base with the resolution of the auto range predicted
            // from both base and peak; the setter runs the full base update, including the
            // PulseSet check.
            get { return this.GetPulseBase(); }
            set { this.SetPulseBase(Typesafe.ThrowForNull(value)); }
        }

        /// <summary>
        /// Gets パルス ベース レベル配列。
        /// </summary>
        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        {
            // The typical base list comes from the pulsed traits wrapper returned by Traits, not
            // from the plain SMU traits.
            get { return this.Traits.GetTypicalVPulseBases(); }
        }

        /// <summary>
        /// Raises when パルス レベル is set.
        /// </summary>
        public event EventHandler PulseSet
        {
            // Subscribers are combined into the same delegate that already holds the fallback
            // handler.
            add { this.pulseSet += value; }
            remove { this.pulseSet -= value; }
        }

        /// <summary>
        /// Gets パルス生成アクションのタイミング精度値を得る。
        /// </summary>
        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            // The timing is looked up for the present current compliance, and the Value of that
            // lookup's result is returned.
            get { return this.Traits.GetPulseTimingForICompliance(this.ComplianceSetting).Value; }
        }

        /// <summary>
        /// 電圧レンジを予測する。
        /// </summary>
        /// <param name="minimum">minimum value.</param>
        /// <param name="maximum">maximum value.</param>
        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage range is predicted from the pulse peak alone; the pulse base takes no
            // part here.
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(this.Traits, this.PulsePeakSetting), ref minimum, ref maximum);
        }

        /// <summary>
        /// 電流レンジを予測する。
        /// </summary>
        /// <param name="minimum">minimum value.</param>
        /// <param name="maximum">maximum value.</param>
        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current range is predicted from the stored compliance.
            InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(this.Traits, this.ComplianceSetting), ref minimum, ref maximum);
        }

        /// <summary>
        /// Gets 測定パラメータ。
        /// </summary>
        protected override SmuTraits Traits
        {
            get
            {
                // Each read wraps base.Traits in a new PulsedSmuTraits, so every limit and typical
                // list in this class comes from the pulsed wrapper, and each access creates a
                // separate instance.
                return new PulsedSmuTraits(base.Traits);
            }
        }

        /// <summary>
        /// 静止判定。
        /// </summary>
        /// <returns>静止状態のとき真。</returns>
        protected override bool TestSettingStillness()
        {
            // Stillness follows only the Cached state of the pulse command.
            return this.mcpwnx.Cached;
        }

        /// <summary>
        /// コマンド リストを得る。
        /// </summary>
        /// <param name="commands">コマンド リスト。</param>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);

            // The pulse command is appended after whatever the base class collected, so it follows
            // those commands in the list.
            commands.Add(this.mcpwnx);
        }

        /// <summary>
        /// 指定された SMU ユニットになじませる。
        /// </summary>
        /// <param name="unit">target SMU.</param>
        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);

            // The channel is updated before previous is built, so a change of channel alone does
            // not raise PulseSet.
            this.mcpwnx.Buffer.Channel = unit.Channel;

            var previous = new Command<Mcpwnx>(this.mcpwnx);

            // Re-applies the present peak to the new unit's limits, then conforms base and
            // compliance in the same order as SetSource.
            this.SetPulsePeakInRange(this.PulsePeakSetting);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();
            this.ConformComplianceToPulsePeak();

            this.OnPulseSet(previous);
        }

        /// <summary>
        /// 指定された最大パワーに合わせる。
        /// </summary>
        /// <param name="power">入力パワー値。</param>
        protected override void ConformToPower(double power)
        {
            var compliance = this.ComplianceSetting;

            // The power limit is applied with whichever of base and peak has the larger magnitude;
            // for base 3 and peak -10 the peak -10 is used, and when the magnitudes are equal the
            // base is used.
            this.ConformToPower(power, (Math.Abs(this.PulseBaseSetting) < Math.Abs(this.PulsePeakSetting)) ? this.PulsePeakSetting : this.PulseBaseSetting, ref compliance);

            // The result is kept only when it lowers the compliance magnitude, so a power limit
            // never raises the compliance.
            if (Math.Abs(compliance) < Math.Abs(this.ComplianceSetting))
            {
                this.ComplianceSetting = compliance;
            }
        }

        /// <summary>
        /// GetOutputOrderメソッド。
        /// </summary>
        /// <returns>出力順序。</returns>
        protected override int GetOutputOrder()
        {
            // The output order lives in the command's OutputOrder field.
            return this.mcpwnx.Buffer.OutputOrder;
        }

        /// <summary>
        /// SetOutputOrderメソッド。
        /// </summary>
        /// <param name="value">値。</param>
        protected override void SetOutputOrder(int value)
        {
            this.mcpwnx.Buffer.OutputOrder = value;
        }

        /// <summary>
        /// ソース測定レンジを得る。
        /// </summary>
        /// <returns>ソース測定レンジ インスタンス。</returns>
        protected override IDescriptor GetSourceRange()
        {
            // The source range is fixed at VsAuto; SetSourceRange ignores its argument, and
            // GetSourceRanges lists only that name.
            return SmuVsRanging.VsAuto;
        }

        /// <summary>
        /// ソース測定レンジを設定する。
        /// </summary>
        /// <param name="value">ソース測定レンジ インスタンス。</param>
        protected override void SetSourceRange(IDescriptor value)
        {
        }

        /// <summary>
        /// ソース測定レンジ配列を得る。
        /// </summary>
        /// <returns>ソース測定レンジ インスタンス配列。</returns>
        protected override IDescriptorSet GetSourceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuVsRanging.VsAuto.Name);
        }

        /// <summary>
        /// ソース値を得る。
        /// </summary>
        /// <returns>ソース値。</returns>
        protected override IQualifiedDouble GetSource()
        {
            // The source is the pulse peak, qualified with the resolution of the auto range needed
            // for the larger of the base and peak magnitudes.
            return InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
        }

        /// <summary>
        /// ソース値を設定する。
        /// </summary>
        /// <param name="value">ソース値。</param>
        protected override void SetSource(IQualifiedDouble value)
        {
            // previous is built before any change so OnPulseSet can compare against it. The peak
            // is set first, then the base follows the new peak, then the compliance is bounded by
            // the base and after that by the peak.
            var previous = new Command<Mcpwnx>(this.mcpwnx);

            this.SetPulsePeakInRange(value.Value);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();
            this.ConformComplianceToPulsePeak();

            this.OnPulseSet(previous);
        }

        /// <summary>
        /// ソース値配列を得る。
        /// </summary>
        /// <returns>ソース値の配列。</returns>
        protected override IQualifiedDouble[] GetSources()
        {
            return this.Traits.GetTypicalVPulsePeaks();
        }

        /// <summary>
        /// コンプライアンス測定レンジを得る。
        /// </summary>
        /// <returns>コンプライアンス測定レンジ インスタンス。</returns>
        protected override IDescriptor GetComplianceRange()
        {
            // The compliance range is fixed at ImAuto; the setter ignores its argument, and the
            // range list holds only that name.
            return SmuImRanging.ImAuto;
        }

        /// <summary>
        /// コンプライアンス測定レンジを設定する。
        /// </summary>
        /// <param name="value">コンプライアンス 測定 レンジ インスタンス。</param>
        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        /// <summary>
        /// コンプライアンス測定レンジ配列を得る。
        /// </summary>
        /// <returns>コンプライアンス測定レンジ インスタンス配列。</returns>
        protected override IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuImRanging.ImAuto.Name);
        }

        /// <summary>
        /// コンプライアンス値を得る。
        /// </summary>
        /// <returns>コンプライアンス値。</returns>
        protected override IQualifiedDouble GetCompliance()
        {
            // Reported through the pulsed auto-ranging current value built from the stored
            // compliance.
            return this.Traits.CreateAutoRangingPulsedIsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// コンプライアンス値を設定する。
        /// </summary>
        /// <param name="value">コンプライアンス値。</param>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            // Here the compliance leads: it is bounded first, then the base and the peak are each
            // clipped to the voltage allowed for the new compliance.
            var previous = new Command<Mcpwnx>(this.mcpwnx);

            this.SetComplianceInRange(value.Value);
            this.ConformPulseBaseToCompliance();
            this.ConformPulsePeakToCompliance();

            this.OnPulseSet(previous);
        }

        /// <summary>
        /// コンプライアンス値配列を得る。
        /// </summary>
        /// <returns>コンプライアンス値配列。</returns>
        protected override IQualifiedDouble[] GetCompliances()
        {
            return this.Traits.GetTypicalPulsedICompliances();
        }

        /// <summary>
        /// パルス ベース レベルを得る。
        /// </summary>
        /// <returns>パルス ベース レベル。</returns>
        protected IQualifiedDouble GetPulseBase()
        {
            // Qualified with the same range resolution as GetSource, so base and peak share one
            // range.
            return InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
        }

        /// <summary>
        /// パルス ベース レベルを設定する。
        /// </summary>
        /// <param name="value">パルス ベース レベル。</param>
        protected void SetPulseBase(IQualifiedDouble value)
        {
            var previous = new Command<Mcpwnx>(this.mcpwnx);

            // Only the base changes and the peak is left as it is, so ConformComplianceToPulsePeak
            // is not called here.
            this.SetPulseBaseInRange(value.Value);
            this.ConformPulseBaseToPulsePeak();
            this.ConformComplianceToPulseBase();

            this.OnPulseSet(previous);
        }

        /// <summary>
        /// SMU ソース測定レンジ指定子を作成する。
        /// </summary>
        /// <returns>ソース測定レンジ指定子。</returns>
        protected override ISmuVsRangePredicate CreateRangePredicate()
        {
            // The predicate receives the current pulse base along with VsAuto;
            // CreateVsDataGenerator in SmuVBiasChannelSetting passes it to SmuVBiasDataGenerator.
            return new SmuVPulseSpotRangePredicate(this.Traits, SmuVsRanging.VsAuto, this.PulseBaseSetting);
        }

        /// <summary>
        /// Looks up the auto range for the larger magnitude of base and peak; for example, base -2
        /// and peak 5 look up 5. If GetVsRange throws for any reason, the range for GetMaxVsFor(0d)
        /// is returned instead.
        /// </summary>
        private SmuVsRange PredicateVsRange(double pulseBase, double pulsePeak)
        {
            try
            {
                return this.Traits.GetVsRange(SmuVsRanging.VsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak)));
            }
            catch
            {
                return this.Traits.GetVsRange(SmuVsRanging.VsAuto, this.Traits.GetMaxVsFor(0d));
            }
        }

        /// <summary>
        /// The pulse base lives in the command's PulseBase field.
        /// </summary>
        private double PulseBaseSetting
        {
            get { return this.mcpwnx.Buffer.PulseBase; }
            set { this.mcpwnx.Buffer.PulseBase = value; }
        }

        /// <summary>
        /// Writes go to both Start and Stop so the two stay equal, giving a single peak level.
        /// </summary>
        private double PulsePeakSetting
        {
            get { return this.mcpwnx.Buffer.Start; }
            set { this.mcpwnx.Buffer.Start = value; this.mcpwnx.Buffer.Stop = value; }
        }

        /// <summary>
        /// The current compliance lives in the command's Compliance field.
        /// </summary>
        private double ComplianceSetting
        {
            get { return this.mcpwnx.Buffer.Compliance; }
            set { this.mcpwnx.Buffer.Compliance = value; }
        }

        /// <summary>
        /// x is the command built before the change; when BufferEquals finds no difference the
        /// event is skipped, so setting an unchanged value raises nothing.
        /// </summary>
        private void OnPulseSet(Command<Mcpwnx> x)
        {
            if (this.mcpwnx.BufferEquals(x))
            {
                return;
            }

            this.pulseSet(this, EventArgs.Empty);
        }

        private void SetPulseBaseInRange(double value)
        {
            // The base is first bounded by the limit Traits gives for zero compliance, then
            // replaced by its value qualified at the resolution of the range predicted from the
            // new base and the current peak.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVPulseBaseForICompliance(0.0));
            this.PulseBaseSetting = InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
        }

        private void SetPulsePeakInRange(double value)
        {
            // The same two steps as for the base: the peak limit for zero compliance, then
            // qualification at the resolution of the range predicted from the current base and the
            // new peak.
            this.PulsePeakSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVPulsePeakForICompliance(0.0));
            this.PulsePeakSetting = InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
        }

        private void ConformPulseBaseToPulsePeak()
        {
            // The base is clipped to the largest base Traits allows for the present peak.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxVPulseBaseForVPulsePeak(this.PulsePeakSetting));

            // A base and peak of opposite sign give a negative product; base -5 and peak 30 give
            // -150. If the magnitude from AbsMax of the pair then exceeds MaxBipolarPulsedVs, the
            // base is negated to 5, so both levels sit on the same side of zero. A zero base or
            // peak gives a zero product and never flips.
            if (this.PulseBaseSetting * this.PulsePeakSetting < 0.0 && Math.Abs(InstrumentalSetting.AbsMax(this.PulseBaseSetting, this.PulsePeakSetting)) > this.Traits.MaxBipolarPulsedVs)
            {
                this.PulseBaseSetting *= -1.0;
            }
        }

        private void ConformComplianceToPulseBase()
        {
            // The compliance is clipped to the largest current Traits allows for the present base.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIComplianceForVPulseBase(this.PulseBaseSetting));
        }

        private void ConformComplianceToPulsePeak()
        {
            // The compliance is clipped again, this time to the largest current Traits allows for
            // the present peak.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIComplianceForVPulsePeak(this.PulsePeakSetting));
        }

        private void SetComplianceInRange(double value)
        {
            // The new compliance is bounded twice: first by the limit for a zero base, then by the
            // limit for a zero peak. Only after that do the base and peak conform to it.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIComplianceForVPulseBase(0.0)), this.Traits.GetMaxIComplianceForVPulsePeak(0.0));
        }

        private void ConformPulseBaseToCompliance()
        {
            // The base is clipped to the base allowed for the new compliance.
            this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxVPulseBaseForICompliance(this.ComplianceSetting));
        }

        private void ConformPulsePeakToCompliance()
        {
            // The peak is clipped to the peak allowed for the new compliance; the write also
            // updates Stop.
            this.PulsePeakSetting = InstrumentalSetting.AbsClip(this.PulsePeakSetting, this.Traits.GetMaxVPulsePeakForICompliance(this.ComplianceSetting));
        }
    }
}
