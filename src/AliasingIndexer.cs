/*
 * Steps an index through 0 to count-1: each IndexNext adds a stride of about half the count, adds
 * one more whenever travel reaches a multiple of count, and resets to 0 on every count-th call.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class AliasingIndexer : IIndexer
	{
		private readonly int count;
		private readonly int step;

		private int index;
		private int travel;
		private int indexed;

		public AliasingIndexer(int count)
		{
			this.count = (count < 1) ? 1 : count;
			// Count 5 gives stride 3, so successive calls return 3, 1, 4, 2, then 0.
			step = (count < 3) ? 1 : count / 2 + 1;
			index = 0;
			travel = 0;
			indexed = 0;
		}

		public int Count { get { return count; } }
		public int Index { get { return index; } }
		public int IndexNext()
		{
			if( ++indexed >= count )
			{
				return Zero();
			}

			return Step();
		}

		#region Imlementation

		private int Step()
		{
			index += step;
			travel += step;

			if( ( travel % count ) == 0 )
			{
				travel = 0;
				index++;
			}

			return index = index % count;
		}
		private int Zero()
		{
			indexed = 0;
			travel = 0;
			return index = 0;
		}

		#endregion Imlementation

	}
}
