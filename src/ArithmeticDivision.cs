/*
 * Supplies division to ArithmeticBinomial; because this is double division, a zero rhs yields
 * infinity or NaN instead of throwing.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class ArithmeticDivision : ArithmeticBinomial
	{
		public ArithmeticDivision( IArithmeticOperand lhs, IArithmeticOperand rhs ) : base( lhs, rhs ) { }
		protected override double Operate( double lhs, double rhs )
		{
			return lhs / rhs;
		}
	}
}
