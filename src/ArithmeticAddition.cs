/*
 * Supplies addition to ArithmeticBinomial, which evaluates both operands and hands lhs + rhs to
 * the left operand's Substitute.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class ArithmeticAddition : ArithmeticBinomial
	{
		public ArithmeticAddition( IArithmeticOperand lhs, IArithmeticOperand rhs ) : base( lhs, rhs ) { }
		protected override double Operate( double lhs, double rhs )
		{
			return lhs + rhs;
		}
	}
}
