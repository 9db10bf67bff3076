/*
 * Exposes the voltage part of a direct-sampler buffer as a read-only indexer for
 * ArithmeticVariableSequence, turning each double index into a qualified voltage through the
 * buffer's QualifyVoltageAt.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    /// <summary>
    /// サンプル データ電圧成分アクセッサ。
    /// </summary>
    public class SmuVoltageSampleAccessor : ArithmeticVariableSequence<double>.IAccessor
    {
        private readonly ISmuDirectSamplerBuffer<double, double> buffer;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmuVoltageSampleAccessor"/> class.
        /// </summary>
        /// <param name="buffer">バッファ インスタンス。</param>
        public SmuVoltageSampleAccessor(ISmuDirectSamplerBuffer<double, double> buffer)
        {
            this.buffer = Typesafe.ThrowForNull(buffer);
        }

        IQualifiedDouble ArithmeticVariableSequence<double>.IAccessor.this[double index]
        {
            // Reads pass the index straight to the buffer; writes always throw
            // NotSupportedException, so measured data cannot be changed through this accessor.
            get { return this.buffer.QualifyVoltageAt(index); }
            set { throw new NotSupportedException("Modification of measured data is not supported."); }
        }
    }
}
