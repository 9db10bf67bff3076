/*
 * Binary arithmetic step that ignores its left operand and yields the right one, giving plain
 * substitution.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ArithmeticSubstitution : ArithmeticBinomial
    {
        public ArithmeticSubstitution(IArithmeticOperand lhs, IArithmeticOperand rhs) : base(lhs, rhs) { }

        protected override double Operate(double lhs, double rhs)
        {
            return rhs;
        }
    }
}
