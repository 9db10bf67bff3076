/*
 * A counter that never completes: Count returns the same instance and Clone returns a fresh one.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using System;

	public class InfiniteCounter : ICounter, ICloneable
	{
		public InfiniteCounter()
		{
		}
		bool ICounter.Completed
		{
			get
			{
				return false;
			}
		}
		object ICloneable.Clone()
		{
			return new InfiniteCounter();
		}
		ICounter ICounter.Count()
		{
			return this;
		}
	}
}
