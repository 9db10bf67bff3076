/*
 * Keeps a stepped voltage-source setting for one SMU channel in a single Wnx command whose
 * Start/Stop and Compliance fields hold the source level and the current compliance. Setting the
 * source bounds it by the voltage limit Traits gives for 0.0 and then clips the compliance to what
 * Traits allows for that source; setting the compliance does the reverse. Both ranges are fixed at
 * auto, CollectSetting appends the command after the base class's commands, and
 * TestSettingStillness reports its Cached state. No change event is raised.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;

    /// <summary>
    /// <see cref="ISmuVBiasSetting"/>の実装。
    /// </summary>
    public class SmuVStepBiasChannelSetting : SmuVBiasChannelSetting
    {
        /// <summary>
        /// Holds this channel's source level (Start and Stop), compliance, ranging code and output
        /// number; every level getter and setter in this class goes through its buffer.
        /// </summary>
        private Command<Wnx> wnx;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVStepBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="context">コンテキスト。</param>
        /// <param name="smu"><see cref="Smu"/>インスタンス。</param>
        public SmuVStepBiasChannelSetting(ISetupContext context, Smu smu)
            : base(context, smu)
        {
            // Defaults: voltage output, auto ranging, a source of 0 with Stop kept equal to Start,
            // and a current compliance of 0.1E-3.
            this.wnx = new Command<Wnx>();
            this.wnx.Buffer.Channel = smu.Channel;
            this.wnx.Buffer.OutputMode = Wnx.OutputModes.Voltage;
            this.wnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
            this.wnx.Buffer.Start = 0.0;
            this.wnx.Buffer.Stop = this.wnx.Buffer.Start;
            this.wnx.Buffer.Compliance = 0.1E-3;
            this.wnx.Buffer.PowerCompliance = 0.0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVStepBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="x"><see cref="SmuVStepBiasChannelSetting"/>インスタンス。</param>
        public SmuVStepBiasChannelSetting(SmuVBiasChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            this.wnx = new Command<Wnx>();
            // Same defaults as the other constructor, except that the channel comes from the unit
            // of x through GetUnit.
            this.wnx.Buffer.Channel = GetUnit(x).Channel;
            this.wnx.Buffer.OutputMode = Wnx.OutputModes.Voltage;
            this.wnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
            this.wnx.Buffer.Start = 0.0;
            this.wnx.Buffer.Stop = this.wnx.Buffer.Start;
            this.wnx.Buffer.Compliance = 0.1E-3;
            this.wnx.Buffer.PowerCompliance = 0.0;

            // Adopt is called only after wnx is built, so any override it reaches finds the
            // command ready.
            SmuBiasChannelSetting.Adopt(this, x);
        }

        /// <summary>
        /// 電圧レンジを予測する。
        /// </summary>
        /// <param name="minimum">minimum value.</param>
        /// <param name="maximum">maximum value.</param>
        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage range is predicted from the stored source level.
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(this.Traits, this.SourceSetting), ref minimum, ref maximum);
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
        /// 静止判定。
        /// </summary>
        /// <returns>静止状態のとき真。</returns>
        protected override bool TestSettingStillness()
        {
            // Stillness follows only the Cached state of the Wnx command.
            return this.wnx.Cached;
        }

        /// <summary>
        /// コマンド リストを得る。
        /// </summary>
        /// <param name="commands">コマンド リスト。</param>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);

            // The Wnx command is appended after whatever the base class collected.
            commands.Add(this.wnx);
        }

        /// <summary>
        /// 指定された SMU ユニットになじませる。
        /// </summary>
        /// <param name="unit">target SMU.</param>
        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);

            // After the channel moves to the new unit, the present source is re-bounded against
            // that unit's limits, and the compliance is then conformed to the result.
            this.wnx.Buffer.Channel = unit.Channel;

            this.SetSourceInRange(this.SourceSetting);
            this.ConformComplianceToSource();
        }

        /// <summary>
        /// GetOutputOrderメソッド。
        /// </summary>
        /// <returns>出力順序。</returns>
        protected override int GetOutputOrder()
        {
            // Here the order is kept in the OutputNumber field, not in an OutputOrder field as in
            // the pulsed setting.
            return this.wnx.Buffer.OutputNumber;
        }

        /// <summary>
        /// SetOutputOrderメソッド。
        /// </summary>
        /// <param name="value">値。</param>
        protected override void SetOutputOrder(int value)
        {
            this.wnx.Buffer.OutputNumber = value;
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
            // Reported through the auto-ranging voltage value built from the stored source.
            return Traits.CreateAutoRangingVsValue(SourceSetting);
        }

        /// <summary>
        /// ソース値を設定する。
        /// </summary>
        /// <param name="value">ソース値。</param>
        protected override void SetSource(IQualifiedDouble value)
        {
            // The source leads: it is bounded first, and the compliance is then clipped to the
            // current allowed for that source, because the compliance limit depends on the source.
            this.SetSourceInRange(value.Value);
            this.ConformComplianceToSource();
        }

        /// <summary>
        /// ソース値配列を得る。
        /// </summary>
        /// <returns>ソース値の配列。</returns>
        protected override IQualifiedDouble[] GetSources()
        {
            // The typical source list comes from Traits.
            return this.Traits.GetTypicalVSources();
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
            // Reported through the auto-ranging current value built from the stored compliance.
            return Traits.CreateAutoRangingIsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// コンプライアンス値を設定する。
        /// </summary>
        /// <param name="value">コンプライアンス値。</param>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            // The compliance leads here; the source is then clipped to the voltage allowed for the
            // new compliance.
            this.SetComplianceInRange(value.Value);
            this.ConformSourceToCompliance();
        }

        /// <summary>
        /// コンプライアンス値配列を得る。
        /// </summary>
        /// <returns>コンプライアンス値配列。</returns>
        protected override IQualifiedDouble[] GetCompliances()
        {
            // The typical compliance list comes from Traits.
            return this.Traits.GetTypicalICompliances();
        }

        /// <summary>
        /// SMU ソース測定レンジ指定子を作成する。
        /// </summary>
        /// <returns>ソース測定レンジ指定子。</returns>
        protected override ISmuVsRangePredicate CreateRangePredicate()
        {
            // Unlike the pulsed setting, this predicate gets only the traits and VsAuto, with no
            // base level.
            return new SmuVSpotRangePredicate(this.Traits, SmuVsRanging.VsAuto);
        }

        /// <summary>
        /// Writes go to both Start and Stop so the two stay equal, giving a single output level.
        /// </summary>
        private double SourceSetting
        {
            get { return this.wnx.Buffer.Start; }
            set { this.wnx.Buffer.Start = value; this.wnx.Buffer.Stop = value; }
        }

        private double ComplianceSetting
        {
            get { return this.wnx.Buffer.Compliance; }
            set { this.wnx.Buffer.Compliance = value; }
        }

        private void SetSourceInRange(double value)
        {
            // The source is bounded by the voltage limit Traits gives for 0.0.
            this.SourceSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVsFor(0.0));
        }

        private void ConformComplianceToSource()
        {
            // The compliance is clipped to the largest current Traits allows for the present
            // source.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIsFor(this.SourceSetting));
        }

        private void SetComplianceInRange(double value)
        {
            // The compliance is bounded by the current limit Traits gives for 0.0, independent of
            // the present source.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIsFor(0.0));
        }

        private void ConformSourceToCompliance()
        {
            // The source is clipped to the voltage Traits allows for the present compliance.
            this.SourceSetting = InstrumentalSetting.AbsClip(this.SourceSetting, this.Traits.GetMaxVsFor(this.ComplianceSetting));
        }
    }
}
