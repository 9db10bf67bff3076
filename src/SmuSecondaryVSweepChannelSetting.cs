/*
 * Reports the voltage range of a voltage-forcing secondary channel from its start and stop, and
 * takes the current range from the Zero setting. Subclasses give the start and stop values and
 * four SmuVBiasChannelSetting members for start, stop, step and zero.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	/// <summary>
	/// The voltage-forcing secondary channel; the twin of SmuSecondaryISweepChannelSetting.
	/// </summary>
	public abstract class SmuSecondaryVSweepChannelSetting: SmuSecondarySweepChannelSetting
	{
		protected SmuSecondaryVSweepChannelSetting(SmuSecondaryVSweepChannelSetting x): base(x)
		{
		}

		protected SmuSecondaryVSweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping): base(context, smu, stepping)
		{
		}

		public override void PredicateVRange(ref double minimum, ref double maximum)
		{
			double start = this.GetStartSetting(), stop = this.GetStopSetting();
			// ascent is the endpoint of larger magnitude with its sign kept, as Math.Sign is
			// applied to it below.
			double ascent = InstrumentalSetting.AbsMax(start, stop);
			// Ends on one side of zero run from zero; ends of opposite sign share the range of the
			// larger magnitude.
			if (0.0 <= start * stop)
			{
				// Start 0 and stop -3 give 0 and -Find(3); equal ends such as 2 and 2 also land
				// here and give 0 and Find(2).
				InstrumentalSetting.Map(0.0, Math.Sign(ascent) * SmuVsRangeNominalValueFinder.Find(this.Traits, ascent), ref minimum, ref maximum);
			}
			else
			{
				double pivot = SmuVsRangeNominalValueFinder.Find(this.Traits, ascent);
				// Start 2 and stop -4 give +Find(4) and -Find(4).
				InstrumentalSetting.Map(Math.Sign(InstrumentalSetting.AbsMin(start, stop)) * pivot, Math.Sign(ascent) * pivot, ref minimum, ref maximum);
			}
		}

		public override void PredicateIRange(ref double minimum, ref double maximum)
		{
			// The current range does not depend on start or stop here.
			this.Zero.PredicateIRange(ref minimum, ref maximum);
		}

		protected abstract Double GetStartSetting();
		protected abstract Double GetStopSetting();

		protected abstract SmuVBiasChannelSetting VStart { get; }

		protected abstract SmuVBiasChannelSetting VStop { get; }

		protected abstract SmuVBiasChannelSetting VStep { get; }

		protected abstract SmuVBiasChannelSetting VZero { get; }

		/// <summary>
		/// C# does not let a subclass read a protected member through a reference of this base
		/// type, so these static getters give subclasses the four bias settings of another
		/// instance.
		/// </summary>
		protected static SmuVBiasChannelSetting GetVStart(SmuSecondaryVSweepChannelSetting x) { return x.VStart; }

		protected static SmuVBiasChannelSetting GetVStop(SmuSecondaryVSweepChannelSetting x) { return x.VStop; }

		protected static SmuVBiasChannelSetting GetVStep(SmuSecondaryVSweepChannelSetting x) { return x.VStep; }

		protected static SmuVBiasChannelSetting GetVZero(SmuSecondaryVSweepChannelSetting x) { return x.VZero; }
	}
}
