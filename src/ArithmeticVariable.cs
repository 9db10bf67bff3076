/*
 * Mutable operand that holds one qualified value. The value comes from a qualified value, from
 * text with a unit prefix, or defaults to NaN. It is cloned both when stored and when returned, so
 * callers never share the held instance. Null is rejected.
 */
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ArithmeticVariable : IArithmeticOperand
    {
        private IQualifiedDouble value;


        public ArithmeticVariable() : this(new FullScaleQualifiedDouble(double.NaN)) { }

        public ArithmeticVariable(string value) : this(new FullScaleQualifiedDouble(UnitPrefixConverter.ConvertToDouble(value))) { }

        public ArithmeticVariable(IQualifiedDouble value)
        {
            this.value = Typesafe.Clone(Typesafe.ThrowForNull(value));
        }


        public IArithmeticOperand Substitute(IQualifiedDouble value)
        {
            this.value = Typesafe.Clone(Typesafe.ThrowForNull(value));
            // Returning itself lets a substitution be followed directly by Evaluate.
            return this;
        }

        public IQualifiedDouble Evaluate()
        {
            return Typesafe.Clone(this.value);
        }
    }
}
