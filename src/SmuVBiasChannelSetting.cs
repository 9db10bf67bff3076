namespace Agilent.B1500.Test.Methods.TracerTest
{
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

    /// <summary>
    /// <see cref="ISmuVBiasSetting"/>の実装。
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability",
        "CA1501: AvoidExcessiveInheritance",
        Justification = "A wrong warning. Base.Base.Base....is intrinsically limited; SMU(0), ChannelUnit(1), UnitSetting(2), UnitSetupLifeCycle(3), Initializer(4), Configurator(5), InstrumentalSetting(6),...")]
    public abstract class SmuVBiasChannelSetting : SmuBiasChannelSetting
    {
        /// <summary>
        /// SMU ソース測定レンジ指定子を作成する。
        /// </summary>
        /// <returns>ソース測定レンジ指定子。</returns>
        protected abstract ISmuVsRangePredicate CreateRangePredicate();

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="context">コンテキスト。</param>
        /// <param name="smu"><see cref="Smu"/>の新しいインスタンス。</param>
        protected SmuVBiasChannelSetting(ISetupContext context, Smu smu)
            : base(context, smu, new SmuIVDirectSamplerFactory())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVBiasChannelSetting"/> class.
        /// </summary>
        /// <param name="x"><see cref="SmuVBiasChannelSetting"/>インスタンス。</param>
        protected SmuVBiasChannelSetting(SmuVBiasChannelSetting x)
            : base(x)
        {
        }

        /// <summary>
        /// データ デコーダ インスタンス配列。
        /// </summary>
        /// <param name="vDatum">測定値データ記述子。</param>
        /// <param name="iDatum">出力値データ記述子。</param>
        /// <returns>データ デコーダ インスタンス配列。</returns>
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum)
        {
            // Measured mode: current decoder first, then voltage; the order must match the order
            // the channel's data arrives in.
            return new[] { this.CreateImDataDecoder(iDatum), this.CreateVmDataDecoder(vDatum) };
        }

        /// <summary>
        /// データ デコーダ インスタンス配列。
        /// </summary>
        /// <param name="vDatum">測定値データ記述子。</param>
        /// <param name="iDatum">出力値データ記述子。</param>
        /// <param name="source">データ ソース ゼネレータ インスタンス。</param>
        /// <returns>データ デコーダ インスタンス配列。</returns>
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source)
        {
            // Sourced mode: voltage is not measured but generated from the programmed source
            // value, so only the current decoder is returned.
            source = this.CreateVsDataGenerator(vDatum);

            return new[] { this.CreateImDataDecoder(iDatum) };
        }

        private ChannelDataGenerator CreateVsDataGenerator(DatumDescriptor vDatum)
        {
            // The generator takes the source value at the time of this call, so later source
            // changes need new decoders.
            return new SmuVBiasDataGenerator(vDatum, this.Traits, this.CreateRangePredicate(), this.GetSource().Value);
        }
    }
}
