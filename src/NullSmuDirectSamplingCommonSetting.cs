/*
 * Stands in for a direct sampling setting that does nothing. Scalar getters give NaN, array
 * getters give empty arrays and setters discard their value. Each operator call returns the same
 * instance, so chained calls keep working without effect.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.InterOpModels;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using System.Collections.Generic;

	public class NullSmuDirectSamplingCommonSetting : AutoMarshalByRefObject, ISmuDirectSamplingCommonOperator, ISmuDirectSamplingCommonSetting
	{
		/// <summary>
		/// Writes are dropped, so reading back after a set still yields NaN.
		/// </summary>
		IQualifiedDouble ISmuDirectSamplingCommonSetting.Delay
		{
			get
			{
				return NaN();
			}
			set
			{
			}
		}
		/// <summary>
		/// A new zero-length array is made per call, so callers iterating it run no steps.
		/// </summary>
		IQualifiedDouble[] ISmuDirectSamplingCommonSetting.Delays
		{
			get
			{
				return new IQualifiedDouble[] { };
			}
		}
		IQualifiedDouble ISmuDirectSamplingCommonSetting.Duration
		{
			get
			{
				return NaN();
			}
			set
			{
			}
		}
		IQualifiedDouble[] ISmuDirectSamplingCommonSetting.Durations
		{
			get
			{
				return new IQualifiedDouble[] { };
			}
		}
		IQualifiedDouble ISmuDirectSamplingCommonSetting.ArmingEventCount
		{
			get
			{
				return NaN();
			}
			set
			{
			}
		}
		IQualifiedDouble[] ISmuDirectSamplingCommonSetting.ArmingEventCounts
		{
			get
			{
				return new IQualifiedDouble[] { };
			}
		}
		IQualifiedDouble ISmuDirectSamplingCommonSetting.ArmingStepCount
		{
			get
			{
				return NaN();
			}
			set
			{
			}
		}
		IQualifiedDouble[] ISmuDirectSamplingCommonSetting.ArmingStepCounts
		{
			get
			{
				return new IQualifiedDouble[] { };
			}
		}
		/// <summary>
		/// Always false, whatever was assigned.
		/// </summary>
		bool ISmuDirectSamplingCommonSetting.AutoTiming
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		void ISmuDirectSamplingCommonSetting.AdjustTiming()
		{
		}
		/// <summary>
		/// Returns the pair (0, 0) regardless of any earlier calls.
		/// </summary>
		KeyValuePair<int, int> ISmuDirectSamplingCommonSetting.Address()
		{
			return new KeyValuePair<int, int>(0, 0);
		}
		void ISmuDirectSamplingCommonSetting.ClaimFeatureLicense()
		{
		}
		/// <summary>
		/// The trigger operator is ignored; returning this lets calls such as
		/// PresetArming(...).Suspend().Resume() chain on the same null object.
		/// </summary>
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.PresetArming(ISmuDirectSamplingTriggerOperator triggering)
		{
			return this;
		}
		/// <summary>
		/// The enumeration, null or not, is ignored: the channels keep their sampling choice.
		/// </summary>
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Charge(SmuDirectSamplingEnumeration enumeration)
		{
			return this;
		}
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Suspend()
		{
			return this;
		}
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Resume()
		{
			return this;
		}
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Sync()
		{
			return this;
		}
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Index()
		{
			return this;
		}
		ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Unindex()
		{
			return this;
		}
		/// <summary>
		/// A new full-scale value holding NaN is made per call, so a caller that mutates one result
		/// doesn't affect later reads.
		/// </summary>
		private static IQualifiedDouble NaN()
		{
			return new FullScaleQualifiedDouble(double.NaN);
		}
	}
}
