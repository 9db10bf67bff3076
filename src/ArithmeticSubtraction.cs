/*
 * Binary arithmetic step yielding left minus right. For example, lhs 5 and rhs 2 give 3.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ArithmeticSubtraction : ArithmeticBinomial
    {
        public ArithmeticSubtraction(IArithmeticOperand lhs, IArithmeticOperand rhs) : base(lhs, rhs) { }

        protected override double Operate(double lhs, double rhs)
        {
            return lhs - rhs;
        }
    }
}
