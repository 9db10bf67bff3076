/*
 * Declares the contracts for an arithmetic channel setting. It counts enabled entries, lists
 * operand names, and hands out or resets samplers keyed by binomial operation. It also gathers
 * data names with NaN generators and composes operands with lists of operators. An operand
 * evaluates to a qualified double or is replaced by one, and an operator yields an operand.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Functions;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IArithmeticChannelSetting 

        : IArithmeticOperationSetting

    {
        event EventHandler IdChanged;

        int CountEnabled();

        IList<String> EnumerateOperands();

        IList<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<Double, Double>>> GetSamplers();

        IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> ResetSamplers(Double delay, Double duration);


        void Collect(System.Collections.Specialized.StringCollection data, List<NanDataGenerator> generators);

        void Compose(IList<KeyValuePair<String, IArithmeticOperand>> operands, IList<IList<IArithmeticOperator>> operators);
    }

    public interface IArithmeticOperand

    {
        IArithmeticOperand Substitute(IQualifiedDouble value);


        IQualifiedDouble Evaluate();
    }

    public interface IArithmeticOperator

    {
        IArithmeticOperand Operate();
    }
}
