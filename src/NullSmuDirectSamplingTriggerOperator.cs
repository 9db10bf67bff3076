/*
 * A trigger operator with fixed answers: indices and clipped step counts are 0, arming event
 * counts are 1, and no arming event count passes its test.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	public sealed class NullSmuDirectSamplingTriggerOperator : ISmuDirectSamplingTriggerOperator
	{
		public int StepIndex
		{
			get
			{
				return 0;
			}
		}
		public int DuplexStepIndex
		{
			get
			{
				return 0;
			}
		}
		public bool TestArmingEventCount(int value)
		{
			return false;
		}
		public int ClipArmingEventCount(int value)
		{
			return 1;
		}
		public int GetLastArmingEventCount()
		{
			return 1;
		}
		public int ClipArmingStepCount(int value)
		{
			return 0;
		}
		public int GetInterlacedIndex(int value)
		{
			return 0;
		}
	}
}
