/*
 * Models a secondary SMU sweep channel on top of four bias settings (Start, Stop, Step and Zero)
 * that subclasses provide. Interface members lock sync and route to those settings. Start and stop
 * values pass through a polarity filter, and each change re-derives Step's source and Zero's
 * compliance state. Compliance lives on Zero and is pushed to the other three only while power
 * compliance is zero. StepOn fills a bias with the value for the current step, and Read/Write
 * persist the settings, with Read ordered so that power compliance is known before compliance is
 * applied.
 */
using System;
using System.Collections.Generic;

using Agilent.B1500.DataModels;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public abstract class SmuSecondarySweepChannelSetting: ChannelSetting<Smu>, ISmuSecondarySweepChannelSetting, ISmuOperationRangePredicate, IOutputOrderPredicate, ISmuDataSelector, ISmuDirectSamplingOperator, ISmuDirectSampling, IPolarityFilter
	{
		/// <summary>
		/// Supplies StepCount and StepIndex for GetStep and StepOn; it is never null, because the
		/// main constructor rejects null and copies reuse the source's instance.
		/// </summary>
		protected readonly IStepSetting stepping;

		/// <summary>
		/// Clips start and stop values to the allowed polarity; each instance has its own filter.
		/// </summary>
		private PolarityFilter polarityFilter;

			// Regained SMU values from another SMU.
		protected SmuSecondarySweepChannelSetting(SmuSecondarySweepChannelSetting x): base(x)
		{
			// Copies share the stepping object with the source channel; the polarity filter is
			// their own, with the source's limitation.
			this.stepping = x.stepping;
			this.polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
		}

			// Sets up values from an another SMU.
		protected static void Adopt(SmuSecondarySweepChannelSetting adopter, SmuSecondarySweepChannelSetting adoptee)
		{
			adopter.SetPowerCompliance(adoptee.GetPowerCompliance());			
		}

		protected SmuSecondarySweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping): base(context, smu)
		{
			this.stepping = Typesafe.ThrowForNull(stepping);
			this.polarityFilter = new PolarityFilter();		
		}

		public abstract void PredicateVRange(ref double minimum, ref double maximum);

		public abstract void PredicateIRange(ref double minimum, ref double maximum);

		#region ISmuSecondarySweepChannelSetting Members

		#region - Within SWEEP sub-block -

		IDescriptor ISmuSecondarySweepChannelSetting.SweepRange
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.SourceRange;
			}
			set
			{
				lock ( this.sync )
					this.AbstractStep.SourceRange = value;
			}
		}

		IDescriptorSet ISmuSecondarySweepChannelSetting.SweepRanges
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.SourceRanges;
			}
		}

		IQualifiedDouble ISmuSecondarySweepChannelSetting.Start
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStart.Source;
			}
			set
			{
				lock ( this.sync )
				{
					// The value is clipped first, then Step's source is re-derived from the new
					// end, and then Zero is re-conformed; Stop's setter keeps the same order.
					this.AbstractStart.Source = this.polarityFilter.Clip(value);
					this.ConformStepSourceToSweepRange();
					this.ConformComplianceToSweepRange();
				}
			}
		}

		IQualifiedDouble[] ISmuSecondarySweepChannelSetting.Starts
		{
			get
			{
				// Candidate values are clipped too, so the offered choices respect the polarity
				// limitation just as stored values do.
				lock ( this.sync )
				  return this.polarityFilter.Clip(this.AbstractStart.Sources);
			}
		}

		protected abstract SmuBiasChannelSetting Start { get; }

		IQualifiedDouble ISmuSecondarySweepChannelSetting.Stop
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStop.Source;
			}
			set
			{
				lock ( this.sync )
				{
					this.AbstractStop.Source = this.polarityFilter.Clip(value);
					this.ConformStepSourceToSweepRange();
					this.ConformComplianceToSweepRange();
				}
			}
		}

		IQualifiedDouble[] ISmuSecondarySweepChannelSetting.Stops
		{
			get
			{
				lock ( this.sync )
				  return this.polarityFilter.Clip(this.AbstractStop.Sources);
			}
		}
		
		protected abstract SmuBiasChannelSetting Stop { get; }

		IQualifiedDouble ISmuSecondarySweepChannelSetting.Step
		{
			get
			{
				lock ( this.sync )
				  return this.GetStep();
			}
		}

		protected abstract SmuBiasChannelSetting Step { get; }

		protected abstract SmuBiasChannelSetting Zero { get; }
		#endregion

		#region - Within COMPLIANCE sub-block -

		IDescriptor ISmuSecondarySweepChannelSetting.ComplianceRange
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.ComplianceRange;
			}
			set
			{
				lock ( this.sync )
				  this.AbstractStep.ComplianceRange = value;
			}
		}

		IDescriptorSet ISmuSecondarySweepChannelSetting.ComplianceRanges
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.ComplianceRanges;
			}
		}

		IQualifiedDouble ISmuSecondarySweepChannelSetting.Compliance
		{
			get
			{
				lock ( this.sync )
				  return this.GetCompliance();
			}
			set
			{
				lock ( this.sync )
				  this.SetCompliance(Typesafe.ThrowForNull(value));
			}
		}

		IQualifiedDouble[] ISmuSecondarySweepChannelSetting.Compliances
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.Compliances;
			}
		}
		
		protected abstract IQualifiedDouble CreateAutoRangingStep();

		IQualifiedDouble ISmuSecondarySweepChannelSetting.PowerCompliance
		{
			get
			{
				lock ( this.sync )
				  return this.GetPowerCompliance();
			}
			set
			{
				lock ( this.sync )
				{
					this.SetPowerCompliance(Typesafe.ThrowForNull(value));
					// Power compliance is set before re-conforming, because
					// ConformComplianceToSweepRange only acts when the new power compliance value
					// is zero.
					this.ConformComplianceToSweepRange();
				}
			}
		}

		IQualifiedDouble[] ISmuSecondarySweepChannelSetting.PowerCompliances
		{
			get
			{
				lock ( this.sync )
				  return this.GetPowerCompliances();
			}
		}
		
		protected abstract IQualifiedDouble GetPowerCompliance();
		protected abstract void SetPowerCompliance(IQualifiedDouble value);
		protected abstract IQualifiedDouble[] GetPowerCompliances();
		#endregion

		#region - Within OVC sub-block -

		IQualifiedDouble ISmuSecondarySweepChannelSetting.OutputVoltageComparison
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.OutputVoltageComparison;
			}
			set
			{
				lock ( this.sync )
				  this.AbstractStep.OutputVoltageComparison = value;
			}
		}

		/// <summary>
		/// This public form reaches Step directly without taking sync, unlike the explicit
		/// interface member above.
		/// </summary>
		public IQualifiedDouble OutputVoltageComparison
		{
			get
			{
				return this.Step.OutputVoltageComparison;
			}
			set
			{
				this.Step.OutputVoltageComparison = value;
			}
		}

		IQualifiedDouble[] ISmuSecondarySweepChannelSetting.OutputVoltageComparisons
		{
			get
			{
				lock ( this.sync )
				  return this.AbstractStep.OutputVoltageComparisons;
			}
		}

		public Boolean OutputPowerComparisonApplicable
		{
			get
			{
				// True only when the unit supports output voltage comparison and a nonzero power
				// compliance value is set.
				return this.Traits.OutputVoltageComparisonApplicable && 0.0 != this.GetPowerCompliance().Value;
			}
		}
		#endregion

			// Output Order in the same group.
		public int OutputOrder
		{
			// Output order is kept on the Step setting, not on this object.
			get{ return this.Step.OutputOrder; }
			set{ this.Step.OutputOrder = value; }
		}

			// Direct sampling.
		Boolean ISmuDirectSampling.Supporting{ get{ return this.DirectSampling.Supporting; } }
		
		Boolean ISmuDirectSampling.Enabled
		{
			get{ return this.DirectSampling.Enabled; }
			
			set{ this.DirectSampling.Enabled = value; }
		}
		
		ISmuDirectSamplerSetting ISmuDirectSampling.Setting{ get{ return this.DirectSampling.Setting; } }
		
		ISmuDirectSamplerBuffer<Double, Double> ISmuDirectSampling.Buffer{ get{ return this.DirectSampling.Buffer; } }

		public void SelectVI( DatumDescriptor vDatum, DatumDescriptor iDatum,
                    		  out Channel channel,out ChannelDataDecoder[] decoders,out ChannelDataGenerator generator )
		{
			// Both descriptors are null-checked before data selection is delegated to Step;
			// SelectV and SelectI do the same for one descriptor.
			this.Step.SelectVI(Typesafe.ThrowForNull(vDatum),Typesafe.ThrowForNull(iDatum),
							   out channel,out decoders,out generator);
		}
		
		public void SelectV(DatumDescriptor vDatum, out Channel channel,out ChannelDataDecoder[] decoders,out ChannelDataGenerator generator )
		{
			this.Step.SelectV(Typesafe.ThrowForNull(vDatum),out channel,out decoders,out generator);
		}

		public void SelectI(DatumDescriptor iDatum,  out Channel channel,out ChannelDataDecoder[] decoders,out ChannelDataGenerator generator )
		{
			this.Step.SelectI(Typesafe.ThrowForNull(iDatum),out channel,out decoders,out generator);
		}
		#endregion

		#region ISmuSweepChannelSetting members.

		public void Confine()
		{
			// Command caches from Start and Stop are gathered into one list and then cached
			// together; Step and Zero are not included.
			List<ICommandCache> commands = new List<ICommandCache>();
			
			this.Start.Collect(commands);
			this.Stop.Collect(commands);
	
			for(int i=0; i<commands.Count; i++) commands[i].Cache();
		}

		public Boolean TestStillness()
		{
			// Returns true when neither Start nor Stop reports pending command updates; a fresh
			// list is passed to each call, and only the count is used.
			return this.Start.CollectUpdates(new List<ICommandCache>()) == 0 && this.Stop.CollectUpdates(new List<ICommandCache>()) == 0;
		}
		
        public void Read(XferArgs<ISetReader,IvTracerSettingXferEntry.SweepChannelEntry> xfer)
        {
            ISetReader sub=null;
            xfer.IO.Get(xfer.Entry.ToString(),ref sub);

            IElementReader<LimitationByPolarity> limitationPreIo=null;

            sub.Get(xfer.Entry.LimitationByPolarity.ToString(),ref limitationPreIo);

            // Polarity limitation and output voltage comparison are optional entries, applied only
            // when present; the limitation is set first, and setting it clips the current start
            // and stop.
            if ( null != limitationPreIo ) this.SetLimitationByPolarity(limitationPreIo.Read(new EnumParser<LimitationByPolarity>()));

			IElementReader<IQualifiedDouble> ovcPreIo=null;

            sub.Get(xfer.Entry.OutputVoltageComparison.ToString(),ref ovcPreIo);

            if ( null != ovcPreIo ) this.Step.OutputVoltageComparison = ovcPreIo.Read(new QualifiedDoubleValueParser());

            IElementReader<IQualifiedDouble> powerPreIo = null;

            sub.Get(xfer.Entry.PowerCompliance.ToString(),ref powerPreIo);

            // Power compliance is read without a null check, and before compliance, so that
            // SetCompliance sees the loaded value when it decides whether to copy compliance to
            // Start, Stop and Step.
            this.SetPowerCompliance(powerPreIo.Read(new QualifiedDoubleValueParser()));

            IElementReader<IQualifiedDouble> startValueIo=null;

            sub.Get(xfer.Entry.Start.ToString(),ref startValueIo);

            // Loaded start and stop values are assigned directly, bypassing the polarity clipping
            // and re-conforming done by the interface setters.
            this.AbstractStart.Source = startValueIo.Read(new QualifiedDoubleValueParser());

            IElementReader<IQualifiedDouble> stopValueIo=null;
			
			sub.Get(xfer.Entry.Stop.ToString(), ref stopValueIo);

			this.AbstractStop.Source = stopValueIo.Read(new QualifiedDoubleValueParser());

			IElementReader<IQualifiedDouble> complianceValueIo=null;
			
			sub.Get(xfer.Entry.Compliance.ToString(),ref complianceValueIo);
			
			this.SetCompliance(complianceValueIo.Read(new QualifiedDoubleValueParser()));
		}

		public void Write(XferArgs<ISetWriter,IvTracerSettingXferEntry.SweepChannelEntry> xfer)
		{
            ISetWriter set=null;
            xfer.IO.Get(xfer.Entry.ToString(),ref set);

            IElementWriter<IQualifiedDouble> startValueIo=null;
            set.Get(xfer.Entry.Start.ToString(),ref startValueIo);
            startValueIo.Write(new QualifiedDoubleValueTextizer(),this.AbstractStart.Source);

            IElementWriter<IQualifiedDouble> stopValueIo=null;
            set.Get(xfer.Entry.Stop.ToString(),ref stopValueIo);
            stopValueIo.Write(new QualifiedDoubleValueTextizer(),this.AbstractStop.Source);

            IElementWriter<IQualifiedDouble> complianceValueIo=null;
            set.Get(xfer.Entry.Compliance.ToString(), ref complianceValueIo);
            complianceValueIo.Write(new QualifiedDoubleValueTextizer(),this.GetCompliance());

			IElementWriter<IQualifiedDouble> powerPreIo=null;
			set.Get(xfer.Entry.PowerCompliance.ToString(),ref powerPreIo);
			powerPreIo.Write(new QualifiedDoubleValueTextizer(),this.GetPowerCompliance());

			// Output voltage comparison is written only when its value is nonzero, and the
			// limitation only when it is not None; these match the two optional entries that Read
			// accepts.
			if ( 0.0 != this.Step.OutputVoltageComparison.Value )
			{

				IElementWriter<IQualifiedDouble> ovcPreIo=null;
				set.Get(xfer.Entry.OutputVoltageComparison.ToString(),ref ovcPreIo);
				ovcPreIo.Write(new QualifiedDoubleValueTextizer(),this.Step.OutputVoltageComparison);

			}

            if ( LimitationByPolarity.None != this.GetLimitationByPolarity() )
            {
                IElementWriter<LimitationByPolarity> limitationPreIo=null;
                set.Get(xfer.Entry.LimitationByPolarity.ToString(),ref limitationPreIo);
                limitationPreIo.Write(new EnumTextizer<LimitationByPolarity>(),this.GetLimitationByPolarity());

            }
		}
        #endregion
		#region ISmuDirectSamplingOperator members

        ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation{ get{ return this.DirectSampling.Operation; } }
        	
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend()
        {
        	return this.DirectSampling.Suspend();
        }
            	
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume()
        {
        	return this.DirectSampling.Resume();
        }                

        #endregion

        #region IPolarityFilter

        LimitationByPolarity IPolarityFilter.LimitationByPolarity
		{
			get
			{
				lock ( this.sync )
					return this.GetLimitationByPolarity();
			}
			set
			{
				lock ( this.sync )
					this.SetLimitationByPolarity(value);
			}
		}

		/// <summary>
		/// Virtual so that subclasses can supply traits other than the unit's.
		/// </summary>
		protected virtual SmuTraits Traits { get { return this.unit.Traits; } }
		
		#endregion

		#region - Done within GetStep's context -

		protected IQualifiedDouble GetStep()
		{
			// A fresh auto-ranging quantity carries the computed value, so Step's own stored
			// source is left unchanged.
			IQualifiedDouble step=this.CreateAutoRangingStep();
			
			step.Value = InstrumentalSetting.GetLinearStep(this.Start.Source.Value, this.Stop.Source.Value, this.stepping.StepCount);

			return step;
		}

		#endregion

		#region - Done within StepOn's context -

		protected SmuBiasChannelSetting StepOn(SmuBiasChannelSetting bias)
		{		
			// StepCount and StepIndex are read once up front so that both branches use the same
			// stepping state.
			int stepCount=this.stepping.StepCount,
				stepIndex=this.stepping.StepIndex;

			if ( 1 == stepCount )
			{
				// A single-step sweep uses Start's source as the bias value instead of sampling
				// the series.
				bias.Compliance=this.GetCompliance();
				bias.Source=this.Start.Source;
				bias.ComplyToPower(this.GetPowerCompliance().Value);
			}
			else
			{
				// With several steps, the value at StepIndex is sampled along the linear series
				// from start to stop.
				IQualifiedDouble stepAmount=this.CreateAutoRangingStep();
			
				stepAmount.Value=LinearSeries.Sample(this.Start.Source.Value, this.Stop.Source.Value, stepCount, stepIndex);

				// In both branches compliance comes from Zero and the power limit is applied after
				// the source is set.
				bias.Compliance=this.GetCompliance();
				bias.Source=stepAmount;
				bias.ComplyToPower(this.GetPowerCompliance().Value);
			}
				
			return bias;
		}
		
		protected void ConformStepSourceToSweepRange()
		{
			// Step's source takes the AbsMax end of Start and Stop, so the range and compliance
			// members exposed through Step follow the sweep's extreme end.
			this.Step.Source=InstrumentalSetting.AbsMax(this.Start.Source,this.Stop.Source);
		}
		#endregion

		#region - Done within Complianc Setting's preparation -

		/// <summary>
		/// These views expose the same four settings through ISmuBiasChannelSetting, which the
		/// interface members and Read/Write use.
		/// </summary>
		private ISmuBiasChannelSetting AbstractStart{ get{ return this.Start; } }

		private ISmuBiasChannelSetting AbstractStop { get{ return this.Stop; } }

		private ISmuBiasChannelSetting AbstractStep { get{ return this.Step; } }

		private ISmuDirectSamplingOperator DirectSampling { get{ return this.Step; } }

		private IQualifiedDouble GetCompliance()
		{
			// Zero holds the channel's single compliance value, which GetCompliance, StepOn and
			// Write all read.
			return this.Zero.Compliance;
		}

		private void SetCompliance(IQualifiedDouble value)
		{
			this.Zero.Compliance=value;

			// Compliance spreads only when power compliance is zero; otherwise only Zero changes.
			if ( 0.0 == this.GetPowerCompliance().Value )
			{
				// The value is read back from Zero, so the others receive what Zero actually
				// stored.
				IQualifiedDouble x=this.Zero.Compliance;

				this.Start.Compliance=x;
				this.Stop.Compliance=x;
				// Step's source is re-derived before its compliance is set, so the compliance
				// applies to the current sweep end.
				this.ConformStepSourceToSweepRange();
				this.Step.Compliance=x;
			}
		}

		private void ConformComplianceToSweepRange()
		{
			if ( 0.0 == this.GetPowerCompliance().Value )
			{				
				try
				{
					// Zero's source is briefly set to the AbsMax sweep end; the finally block
					// returns it to a zero source even if this assignment throws, so only the
					// assignment's effects on Zero's other settings remain.
					this.Zero.Source=InstrumentalSetting.AbsMax(this.Start.Source,this.Stop.Source);
				}
				finally
				{
					this.Zero.Source=new FullScaleQualifiedDouble(0.0);
				}
			}
		}

		private LimitationByPolarity GetLimitationByPolarity()
		{
			return this.polarityFilter.LimitationByPolarity;			
		}

		private void SetLimitationByPolarity(LimitationByPolarity limitationPolarity)
		{
			this.polarityFilter.LimitationByPolarity= limitationPolarity;
			// Existing start and stop values are re-clipped under the new limitation; Step's
			// source and Zero are not re-conformed here.
			this.AbstractStart.Source = this.polarityFilter.Clip(this.AbstractStart.Source);
			this.AbstractStop.Source = this.polarityFilter.Clip(this.AbstractStop.Source);	
		}

		#endregion
	}
}
