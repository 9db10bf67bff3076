/*
 * Evaluates both operands, combines the two doubles with the subclass's Operate, and passes the
 * result to the left operand's Substitute, returning what that gives. The static overloads run a
 * list of operators, or a list of such lists, in index order.
 */
using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public abstract class ArithmeticBinomial : IArithmeticOperator
	{
		private readonly IArithmeticOperand lhs;
		private readonly IArithmeticOperand rhs;

		protected abstract double Operate( double lhs, double rhs );

		protected ArithmeticBinomial( IArithmeticOperand lhs, IArithmeticOperand rhs )
		{
			this.lhs = Typesafe.ThrowForNull<IArithmeticOperand>( lhs );
			this.rhs = Typesafe.ThrowForNull<IArithmeticOperand>( rhs );
		}
		public IArithmeticOperand Operate()
		{
			// Both sides are evaluated before Substitute runs, so the left operand contributes its
			// value from before this call.
			return lhs.Substitute( Operate( lhs.Evaluate(), rhs.Evaluate() ) );
		}

		// // // // //

		public static void Operate( IList<IList<IArithmeticOperator>> operators )
		{
			Typesafe.ThrowForNull<IList<IList<IArithmeticOperator>>>( operators );

			for( int loop = 0; loop < operators.Count; loop++ )
			{
				Operate( operators[loop] );
			}
		}
		public static void Operate( IList<IArithmeticOperator> operators )
		{
			Typesafe.ThrowForNull<IList<IArithmeticOperator>>( operators );

			for( int loop = 0; loop < operators.Count; loop++ )
			{
				Typesafe.ThrowForNull<IArithmeticOperator>( operators[loop] ).Operate();
			}
		}

		private IQualifiedDouble Operate( IQualifiedDouble lhs, IQualifiedDouble rhs )
		{
			IQualifiedDouble result = new FullScaleQualifiedDouble();
			result.Value = Operate( lhs.Value, rhs.Value );
			return result;
		}
	}
}
