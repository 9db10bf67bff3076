/*
 * Supplies the current-sweep form of a secondary SMU sweep channel. The voltage range comes from
 * the Zero bias setting, and the current range comes from the sweep's start and stop values.
 * Subclasses supply those values and the four current bias settings, and static accessors let a
 * subclass read them from another instance.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public abstract class SmuSecondaryISweepChannelSetting: SmuSecondarySweepChannelSetting
	{
				// Regains SMU values from another SMU.
		protected SmuSecondaryISweepChannelSetting(SmuSecondaryISweepChannelSetting x): base(x)
		{
		}

		protected SmuSecondaryISweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping): base(context, smu, stepping)
		{
		}

		public override void PredicateVRange(ref double minimum, ref double maximum)
		{
			this.Zero.PredicateVRange(ref minimum, ref maximum);
		}

		public override void PredicateIRange(ref double minimum, ref double maximum)
		  { double _start=this.GetStartSetting(),_stop=this.GetStopSetting();
			
			// Zero at either end also takes this branch, mapping from zero to the signed nominal
			// range of the AbsMax end; when both ends are zero, Math.Sign gives 0, so the mapped
			// span is 0 to 0.
			if ( 0.0 <= _start*_stop )
			{
				double ascent=InstrumentalSetting.AbsMax(_start,_stop);

				InstrumentalSetting.Map(0.0,Math.Sign(ascent)*SmuIsRangeNominalValueFinder.Find(this.Traits,ascent),ref minimum,ref maximum);
			}
			else
			{
				// The product is negative, so both ends are nonzero and of opposite sign; the
				// nominal range found for the AbsMax end is placed on both signs, so the span
				// reaches the same magnitude on each side of zero.
				double delta=InstrumentalSetting.AbsMin(_start,_stop),ascent=InstrumentalSetting.AbsMax(_start,_stop);
				
				double pivot=SmuIsRangeNominalValueFinder.Find(this.Traits,ascent);
				
				InstrumentalSetting.Map(Math.Sign(delta)*pivot, Math.Sign(ascent)*pivot, ref minimum, ref maximum);
			}
		}
		
		protected abstract Double GetStartSetting();
		protected abstract Double GetStopSetting();
	
		protected abstract SmuIBiasChannelSetting IStart { get; }

		protected abstract SmuIBiasChannelSetting IStop { get; }

		protected abstract SmuIBiasChannelSetting IStep { get; }

		protected abstract SmuIBiasChannelSetting IZero { get; }

		/// <summary>
		/// C# lets a subclass touch protected members only through references of its own type, so
		/// these static helpers let a subclass read them from any instance of this base type.
		/// </summary>
		protected static SmuIBiasChannelSetting GetIStart(SmuSecondaryISweepChannelSetting x)
		{
			return x.IStart;
		}
		
		protected static SmuIBiasChannelSetting GetIStop(SmuSecondaryISweepChannelSetting x)
		{
			return x.IStop;
		}

		protected static SmuIBiasChannelSetting GetIStep(SmuSecondaryISweepChannelSetting x)
		{
			return x.IStep;
		}

		protected static SmuIBiasChannelSetting GetIZero(SmuSecondaryISweepChannelSetting x)
		{
			return x.IZero;
		}
		
		protected static Double GetPowerCompliance(SmuSecondaryISweepChannelSetting x)
		{
			return x.GetPowerCompliance().Value;
		}
	}
}
