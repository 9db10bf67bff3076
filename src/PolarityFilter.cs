/*
 * Restricts values to one sign according to LimitationByPolarity, which starts as None. A single
 * value is clamped to zero, while an array drops the samples of the wrong sign.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using System.Collections.Generic;

	public class PolarityFilter
    {
		private LimitationByPolarity limitationByPolarity;
		public PolarityFilter()
		{
			limitationByPolarity = LimitationByPolarity.None;
		}
		public LimitationByPolarity LimitationByPolarity
        {
            get
            {
				return limitationByPolarity;
            }
            set
            {
				limitationByPolarity = value;
            }
        }
		/// <summary>
		/// Mutates the passed object and returns that same instance; for example, under Positive a
		/// value of -2.5 becomes 0, and under None nothing changes.
		/// </summary>
		public IQualifiedDouble Clip(IQualifiedDouble value)
		{
			switch (limitationByPolarity)
			{
			case LimitationByPolarity.Positive:
				if (value.Value < 0d)
				{
					value.Value = 0d;
				}
				break;
			case LimitationByPolarity.Negative:
				if (value.Value > 0d)
				{
					value.Value = 0d;
				}
				break;
			default:
				break;
			}
			return value;
		}
		/// <summary>
		/// Zero passes under both polarities, so under Positive [-1, 0, 2] yields [0, 2] as a new
		/// array of the same objects; None returns the input array itself.
		/// </summary>
		public IQualifiedDouble[] Clip(IQualifiedDouble[] values)
		{
			switch (limitationByPolarity)
			{
			case LimitationByPolarity.Positive:
				List<IQualifiedDouble> positives = new List<IQualifiedDouble>();
				for (int index = 0; index < values.Length; index++)
				{
					if (values[index].Value >= 0d)
					{
						positives.Add(values[index]);
					}
				}
				return positives.ToArray();
			case LimitationByPolarity.Negative:
				List<IQualifiedDouble> negatives = new List<IQualifiedDouble>();
				for (int index = 0; index < values.Length; index++)
				{
					if (values[index].Value <= 0d)
					{
						negatives.Add(values[index]);
					}
				}
				return negatives.ToArray();
			default:
				return values;
			}
		}
	}
}
