/*
 * Empty arithmetic setting that carries no channels or operations.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.Spa.Functions;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Nls;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Handlers added to IdChanged are discarded, so the event never fires. Count is 0 and the
    /// indexer throws for every index, on get and set. Each sampler or operand query returns a new
    /// empty list the caller may fill. CountEnabled is 0, and Collect and Compose leave their
    /// arguments untouched.
    /// </summary>
    public class NullArithmeticSetting : IArithmeticChannelSetting, IArithmeticOperationSetting
    {
        event EventHandler IArithmeticChannelSetting.IdChanged
        {
            add { }
            remove { }
        }

        int IArithmeticOperationSetting.Count
        {
            get { return 0; }
        }

        ArithmeticBinomialOperation IArithmeticOperationSetting.this[int index]
        {
            // Any index is out of range because Count is 0.
            get { throw new ArgumentOutOfRangeException(); }
            set { throw new ArgumentOutOfRangeException(); }
        }

        IList<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<double, double>>> IArithmeticChannelSetting.GetSamplers()
        {
            // A fresh list on each call means callers never share or alter a common instance.
            return new List<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<double, double>>>();
        }

        IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> IArithmeticChannelSetting.ResetSamplers(double delay, double duration)
        {
            return new List<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>>();
        }

        int IArithmeticChannelSetting.CountEnabled()
        {
            return 0;
        }

        public IList<string> EnumerateOperands()
        {
            return new List<string>();
        }

        /// <summary>
        /// Adds nothing to data or generators.
        /// </summary>
        void IArithmeticChannelSetting.Collect(System.Collections.Specialized.StringCollection data, List<NanDataGenerator> generators)
        {
        }

        /// <summary>
        /// Adds nothing to operands or operators.
        /// </summary>
        void IArithmeticChannelSetting.Compose(IList<KeyValuePair<string, IArithmeticOperand>> operands, IList<IList<IArithmeticOperator>> operators)
        {
        }
    }
}
