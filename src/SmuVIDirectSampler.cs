namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    /// <summary>
    /// SMU VI 測定クラス。
    /// </summary>
    public class SmuVIDirectSampler : SmuDirectSampler
    {
        private DataFmt1XBin8BReader monitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVIDirectSampler"/> class.
        /// </summary>
        /// <param name="context">コンテキスト。</param>
        /// <param name="smu">SMU インスタンス。</param>
        public SmuVIDirectSampler(ISetupContext context, Smu smu)
            : base(context, smu)
        {
            // Both arguments are checked for null before the reader is built.
            this.monitor = new DataFmt1XBin8BReader(Typesafe.ThrowForNull(context).Cuio, CreateDataDecoders(Typesafe.ThrowForNull(smu)));
        }

        /// <summary>
        /// データ モニタ インスタンス。
        /// </summary>
        protected override DataFmt1XBin8BReader Monitor
        {
            get { return this.monitor; }
        }

        /// <summary>
        /// 指定された SMU ユニットになじませる。
        /// </summary>
        /// <param name="unit">target SMU.</param>
        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);

            // The reader is rebuilt because its decoders are tied to the unit they were created
            // from.
            this.monitor = new DataFmt1XBin8BReader(this.cuio, CreateDataDecoders(unit));
        }

        /// <summary>
        /// サンプル データ。
        /// </summary>
        /// <param name="time">サンプル時刻。</param>
        /// <param name="complianceSide">反対側サンプル値。</param>
        /// <param name="forceSide">サンプル値。</param>
        /// <param name="voltage">出力電圧サンプル。</param>
        /// <param name="current">出力電流サンプル。</param>
        protected override void Sample(IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide, IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage, IList<Sample<IQualifiedDouble, IQualifiedDouble>> current)
        {
            // The compliance-side sample goes to the voltage list and the force-side sample to the
            // current list; swapping them would mislabel the measured data.
            voltage.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(time, complianceSide));
            current.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(time, forceSide));
        }

        private static ChannelDataDecoder[] CreateDataDecoders(Smu smu)
        {
            // Voltage decoder before current; this order differs from the one in the channel
            // setting and must match this reader's data layout.
            return new[] { CreateVmDataDecoder(smu), CreateImDataDecoder(smu) };
        }
    }
}
