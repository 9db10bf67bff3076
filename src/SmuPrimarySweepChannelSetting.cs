/*
 * Models an SMU channel that acts as the primary sweep source of a tracer test, on top of storage
 * hooks that subclasses supply for start, stop, compliance, ranges and output order. It keeps its
 * own buffers for the ssrx, fl, sovc, cmm, aad, ri and rv commands, bound to the unit's channel,
 * and emits them with the direct sampler's commands when the setting is collected. Interface
 * accessors take the sync lock, pass start and stop through the polarity filter, and in a log
 * sweep move start and stop onto one sign. The Select methods build decoders and set the cmm mode
 * to match the recorded outputs, and Read and Write move settings through a keyed set.
 */
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using System;
using System.Collections.Generic;


namespace Agilent.B1500.Test.Methods.TracerTest
{
	/// <summary>
	/// Subclasses decide how the sweep values are stored; this class adds locking, polarity
	/// clipping, log-sweep sign correction and the instrument command buffers around those hooks.
	/// </summary>
	public abstract class SmuPrimarySweepChannelSetting : ChannelSetting<Smu>, ISmuPrimarySweepChannelSetting, ISmuOperationRangePredicate, IOutputOrderPredicate, ISmuDataSelector, ISmuDirectSamplingOperator, ISmuDirectSampling, IPolarityFilter
	{
		// Predicators
		#region IV Sweep Setting Predicators
		public abstract void PredicateVRange(ref double minimum, ref double maximum);
		public abstract void PredicateIRange(ref double minimum, ref double maximum);
		/// <summary>
		/// PredicateInterlacedRange below widens a start and stop pair according to the sweep mode
		/// and the interlacing, using the stepping predicate's current setting.
		/// </summary>
		protected abstract void PredicateInterlacedSweepRange(out double start, out double stop);
		/// <summary>
		/// TestStillness calls this directly and adds no logic of its own.
		/// </summary>
		protected abstract bool TestSettingStillness();
		#endregion

		#region IV Sweep Setting Accessors 
		/// <summary>
		/// OutputOrder calls these without the sync lock, and Adopt uses them to copy the order
		/// between settings.
		/// </summary>
		protected abstract int GetOutputOrder();
		protected abstract void SetOutputOrder(int value);

		protected abstract IDescriptor GetSweepRange();
		protected abstract void SetSweepRange(IDescriptor value);
		protected abstract IDescriptorSet GetSweepRanges();
		protected abstract IQualifiedDouble GetStart();
		protected abstract void SetStart(IQualifiedDouble value);
		protected abstract IQualifiedDouble[] GetStarts();
		protected abstract IQualifiedDouble GetStop();
		protected abstract void SetStop(IQualifiedDouble value);
		protected abstract IQualifiedDouble[] GetStops();
		/// <summary>
		/// GetStep takes this object and overwrites its Value with the linear step.
		/// </summary>
		protected abstract IQualifiedDouble CreateAutoRangingStep();
		/// <summary>
		/// ConformSweepRangeToSweepMode calls this only with 1 or -1; the result's Value sets the
		/// target sign and also replaces a zero endpoint.
		/// </summary>
		protected abstract IQualifiedDouble CreateSource(int count);
		protected abstract IDescriptor GetComplianceRange();
		protected abstract void SetComplianceRange(IDescriptor value);
		protected abstract IDescriptorSet GetComplianceRanges();
		protected abstract IQualifiedDouble GetCompliance();
		protected abstract void SetCompliance(IQualifiedDouble value);
		protected abstract IQualifiedDouble[] GetCompliances();
		protected abstract IQualifiedDouble GetPowerCompliance();
		protected abstract void SetPowerCompliance(IQualifiedDouble value);
		protected abstract IQualifiedDouble[] GetPowerCompliances();
		#endregion
		#region Instrumental Guts Functions
		/// <summary>
		/// SelectVI uses this overload when the unit can return source output values together with
		/// its measurements.
		/// </summary>
		protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum);
		/// <summary>
		/// SelectVI uses this overload otherwise, and the returned generator supplies the source
		/// values.
		/// </summary>
		protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source);
		#endregion

		protected SmuPrimarySweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping, ISmuDirectSamplerFactory samplerFactory)
			: base(context, smu)
		{
			{
				// Each command buffer is created for this channel; ConformToUnit later rebinds or
				// rebuilds them when the unit changes.
				Channel smuChannel = smu.Channel;
				this.ssrx = new Command<Ssrx>(new Ssrx(smuChannel, Switch.Off));
				this.fl = new Command<Fl>(new Fl(Switch.Off, smuChannel));
				// A voltage of 0 means comparison off; GetOutputVoltageComparison maps 0 to the
				// off value.
				this.sovc = new Command<Sovc>(new Sovc(smuChannel, 0));
				this.cmm = new Command<Cmm>();
				this.cmm.Buffer.Channel = smuChannel;
				// This default is overwritten by SelectVI, SelectV and SelectI and reset by
				// ConformToUnit.
				this.cmm.Buffer.Mode = Cmm.Modes.MeasurementValue;
				this.aad = new Command<Aad>();
				this.aad.Buffer.Channel = smuChannel;
				// CreateImDataDecoder reads this ADC type to choose between the context's
				// high-speed and high-resolution settings.
				this.aad.Buffer.AdcType = AdcType.HsAdc;
				this.ri = new Command<Ri>();
				this.ri.Buffer.Channel = smuChannel;
				this.ri.Buffer.Ranging = SmuImRanging.ImAuto;
				this.rv = new Command<Rv>();
				this.rv.Buffer.Channel = smuChannel;
				this.rv.Buffer.Ranging = SmuVmRanging.VmAuto;
			}
			// A null predicate throws here; GetStep, PredicateInterlacedRange and the sign
			// correction all depend on it.
			this.stepping = Typesafe.ThrowForNull(stepping);
			// The factory is kept as the pair's key so that a copy can create a fresh sampler for
			// itself; a null factory throws before Create is reached.
			this.sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(samplerFactory, new SmuDirectSamplingSwitch(Typesafe.ThrowForNull(samplerFactory).Create(context, smu)));
			this.polarityFilter = new PolarityFilter();
		}
		protected SmuPrimarySweepChannelSetting(SmuPrimarySweepChannelSetting x) : base(x)
		{
			// ssrx and sovc can be null after ConformToUnit, so they are cloned only when present.
			ssrx = x.ssrx == null ? null : Typesafe.Clone(x.ssrx);
			fl = Typesafe.Clone(x.fl);
			sovc = x.sovc == null ? null : Typesafe.Clone(x.sovc);
			cmm = Typesafe.Clone(x.cmm);
			aad = Typesafe.Clone(x.aad);
			ri = Typesafe.Clone(x.ri);
			rv = Typesafe.Clone(x.rv);
			this.stepping = x.stepping; // predicates can be shared with clones
			// The copy gets its own sampler from the stored factory and its own filter, keeping the
			// source's choices, so that suspend, resume, enable and unit changes stay its own.
			this.sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(x.sampling.Key, new SmuDirectSamplingSwitch(x.sampling.Key.Create(this.Context, this.Unit), x.sampling.Value));
			this.polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
		}

		#region IV Sweep Setting Object Members
		/// <summary>
		/// Every explicit interface member below takes the sync lock around its hook, so a set and
		/// the corrections that follow it happen as one step.
		/// </summary>
		IDescriptor ISmuPrimarySweepChannelSetting.SweepRange
		{
			get { lock (this.sync) return GetSweepRange(); }
			set { lock (this.sync) SetSweepRange(Typesafe.ThrowForNull(value)); }
		}
		IDescriptorSet ISmuPrimarySweepChannelSetting.SweepRanges
		{
			get { lock (this.sync) return GetSweepRanges(); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.Start
		{
			get { lock (this.sync) return GetStart(); }
			// The start is clipped first, and then the stop is made to match the start's sign. For
			// example, in a log sweep with stop 2, setting start to -1 gives the product -2, the
			// pivot becomes -1, start stays -1 and stop becomes -2.
			set { lock (this.sync) { this.SetStart(this.polarityFilter.Clip(Typesafe.ThrowForNull(value))); this.ConformStopToSweepMode(); } }
		}
		IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Starts
		{
			// Before the values are returned, they go through the filter's Clip, which applies the
			// current polarity limitation.
			get { lock (this.sync) return this.polarityFilter.Clip(GetStarts()); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.Stop
		{
			get { lock (this.sync) return GetStop(); }
			// This mirrors Start: the new stop is clipped, and then in a log sweep the start takes
			// the stop's sign.
			set { lock (this.sync) { SetStop(this.polarityFilter.Clip(Typesafe.ThrowForNull(value))); this.ConformStartToSweepMode(); } }
		}
		IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Stops
		{
			get { lock (this.sync) return this.polarityFilter.Clip(GetStops()); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.Step
		{
			// The step is read-only and is derived from start, stop and the step count; there is
			// no stored value.
			get { lock (this.sync) return GetStep(); }
		}
		IDescriptor ISmuPrimarySweepChannelSetting.ComplianceRange
		{
			get { lock (this.sync) return GetComplianceRange(); }
			set	{ lock (this.sync) SetComplianceRange(Typesafe.ThrowForNull(value)); }
		}
		IDescriptorSet ISmuPrimarySweepChannelSetting.ComplianceRanges
		{
			get { lock (this.sync) return GetComplianceRanges(); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.Compliance
		{
			get { lock (this.sync) return GetCompliance(); }
			set { lock (this.sync) SetCompliance(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Compliances
		{
			get { lock (this.sync) return GetCompliances(); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.PowerCompliance
		{
			get { lock (this.sync) return GetPowerCompliance(); }
			// After the power compliance changes, start and stop are checked again with no pivot,
			// so in a log sweep the sign of the larger-magnitude endpoint wins.
			set { lock (this.sync) { SetPowerCompliance(Typesafe.ThrowForNull(value)); ConformSweepRangeToSweepMode(); } }
		}
		IQualifiedDouble[] ISmuPrimarySweepChannelSetting.PowerCompliances
		{
			get { lock (this.sync) return GetPowerCompliances(); }
		}
		IQualifiedDouble ISmuPrimarySweepChannelSetting.OutputVoltageComparison
		{
			get { lock (this.sync) return GetOutputVoltageComparison(); }
			set { lock (this.sync) SetOutputVoltageComparison(Typesafe.ThrowForNull(value)); }
		}
		/// <summary>
		/// This property uses the same hooks as the interface member, but without taking the sync
		/// lock.
		/// </summary>
		public IQualifiedDouble OutputVoltageComparison
		{
			get { return GetOutputVoltageComparison(); }
			set { SetOutputVoltageComparison(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuPrimarySweepChannelSetting.OutputVoltageComparisons { get { lock (this.sync) return GetOutputVoltageComparisons(); } }
		public int OutputOrder
		{
			get { return GetOutputOrder(); }
			set	{ SetOutputOrder(value); }
		}
		#endregion

		#region ISmuDirectSamplingOperator Members
		/// <summary>
		/// Operation, Setting and Buffer all return the same sampler object held by the switch.
		/// </summary>
		ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation
			{ get { return this.sampling.Value.Sampler; } }
		/// <summary>
		/// Returns this so that calls can be chained; suspend and resume act on the switch, not on
		/// the sampler directly.
		/// </summary>
		ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend()
		{
			this.sampling.Value.Suspend();
			return this;
		}
		ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume()
		{
			this.sampling.Value.Resume();
			return this;
		}
		/// <summary>
		/// Supporting reports whether the switch's sampler can operate on the current unit.
		/// </summary>
		bool ISmuDirectSampling.Supporting
			{ get { lock (this.sync) return this.sampling.Value.Operable; } }
		bool ISmuDirectSampling.Enabled
		{
			get { lock (this.sync) return this.sampling.Value.Enabled; }
			set	{ lock (this.sync) this.sampling.Value.Enabled = value; }
		}
		ISmuDirectSamplerSetting ISmuDirectSampling.Setting
			{ get { return this.sampling.Value.Sampler; } }
		ISmuDirectSamplerBuffer<double, double> ISmuDirectSampling.Buffer
			{ get { return this.sampling.Value.Sampler; } }
		#endregion

		#region IPolarityFilter Members
		LimitationByPolarity IPolarityFilter.LimitationByPolarity
		{
			get { lock (this.sync) return GetLimitationByPolarity(); }
			// SetLimitationByPolarity also clips the stored start and stop.
			set { lock (this.sync) SetLimitationByPolarity(value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Conform the settings to the sweep mode.
		/// </summary>
		public void ConformToSweepMode()
		{
			// With no pivot, a log sweep takes its sign from whichever endpoint has the larger
			// magnitude.
			this.ConformSweepRangeToSweepMode();
		}

		/// <summary>
		/// Setup new decoders for I and V outputs.
		/// </summary>
		/// <param name="vDatum">V output descriptor.</param>
		/// <param name="iDatum">I output descriptor.</param>
		/// <param name="channel">Channel descriptor.</param>
		/// <param name="decoders">V and I output value decoders.</param>
		/// <param name="generator">output value generator if the channel traits has capability to generate V or I data.</param>
		public void SelectVI(DatumDescriptor vDatum, DatumDescriptor iDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			Typesafe.ThrowForNull(vDatum);
			Typesafe.ThrowForNull(iDatum);

			channel = this.Unit.Channel;
			// The cmm mode has to agree with the decoders chosen here: measured plus source values
			// when the unit supports it, otherwise measured values only, with the generator
			// supplying the source values.
			if (Traits.GetMonitorables().Contains(Cmm.Modes.MeasurementValueWithSourceOutputValue))
			{
				decoders = CreateDecoders(vDatum, iDatum);
				generator = null;
				this.cmm.Buffer.Mode = Cmm.Modes.MeasurementValueWithSourceOutputValue;
			}
			else
			{
				decoders = CreateDecoders(vDatum, iDatum, out generator);
				this.cmm.Buffer.Mode = Cmm.Modes.MeasurementValue;
			}
		}

		/// <summary>
		/// Setup a new decoder for V output data.
		/// </summary>
		/// <param name="vDatum">V output descriptor.</param>
		/// <param name="channel">Channel descriptor.</param>
		/// <param name="decoders">V output value decoders.</param>
		/// <param name="generator">output value generator if the channel traits has capability to generate V or I data.</param>
		public void SelectV(DatumDescriptor vDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			channel = this.Unit.Channel;
			// Only a voltage decoder, fixed to the high-speed ADC, is made, and cmm is switched to
			// voltage-only measurement.
			decoders = new ChannelDataDecoder[1] { CreateVmDataDecoder(Typesafe.ThrowForNull(vDatum)) };
			generator = null;
			this.cmm.Buffer.Mode = Cmm.Modes.VmMeasurementValue;
		}

		/// <summary>
		/// Setup a new decoder for a I output data.
		/// </summary>
		/// <param name="iDatum">I output descriptor.</param>
		/// <param name="channel">Channel descriptor.</param>
		/// <param name="decoders">I output value decoders.</param>
		/// <param name="generator">output value generator if the channel traits has capability to generate V or I data.</param>
		public void SelectI(DatumDescriptor iDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			channel = this.Unit.Channel;
			// Only a current decoder is made, and cmm is switched to current-only measurement.
			decoders = new ChannelDataDecoder[1] { CreateImDataDecoder(Typesafe.ThrowForNull(iDatum)) };
			generator = null;
			this.cmm.Buffer.Mode = Cmm.Modes.ImMeasurementValue;
		}

		/// <summary>
		/// Predicates if the settings were not modified at an instant.
		/// </summary>
		/// <returns>true if the settings were not modified.</returns>
		public bool TestStillness()
		{
			return TestSettingStillness();
		}

		#endregion

		#region IInstrumentalSetting Members
		/// <summary>
		/// Traits come from the current unit, so they change after ConformToUnit.
		/// </summary>
		protected virtual SmuTraits Traits { get { return unit.Traits; } }
		/// <summary>
		/// Commands are added in a fixed order, and the sampler's commands come last; a null ssrx
		/// or sovc is left out.
		/// </summary>
		protected override void CollectSetting(List<ICommandCache> commands)
		{
			if (ssrx != null)
				commands.Add(this.ssrx);
			commands.Add(this.fl);
			if (sovc != null)
				commands.Add(this.sovc);
			commands.Add(this.cmm);
			commands.Add(this.aad);
			commands.Add(this.ri);
			commands.Add(this.rv);
			this.sampling.Value.Sampler.Collect(commands);
		}
		protected override void ConformToUnit(Smu unit)
		{
			Channel unitChannel = unit.Channel;
			// An AsHrSmu unit gets no ssrx command.
			this.ssrx = unit is AsHrSmu ? null : new Command<Ssrx>(new Ssrx(unitChannel, Switch.Off));
			this.fl = new Command<Fl>(new Fl(Switch.Off, unitChannel));
			// sovc exists only on units where output voltage comparison applies; the previous
			// voltage carries over, passed through AbsClip against the new unit's maximum, and it
			// is 0 when there was no prior command.
			this.sovc = unit.Traits.OutputVoltageComparisonApplicable ? new Command<Sovc>(new Sovc(unitChannel, this.sovc == null ? 0.0 : InstrumentalSetting.AbsClip(this.sovc.Buffer.Voltage, unit.Traits.GetMaxOutputVoltageComparison()))) : null;
			this.cmm.Buffer.Channel = unitChannel;
			// The mode is reset to measurement-only until a Select method runs again.
			this.cmm.Buffer.Mode = Cmm.Modes.MeasurementValue;
			this.aad.Buffer.Channel = unitChannel;
			this.ri.Buffer.Channel = unitChannel;
			this.rv.Buffer.Channel = unitChannel;
			// The sampler switch is told about the new unit so that its own settings follow it.
			this.sampling.Value.Assign(unit);
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// Gets the Output Voltage Comparison.
		/// </summary>
		/// <returns></returns>
		protected IQualifiedDouble GetOutputVoltageComparison()
		{
			SmuTraits traits = this.Unit.Traits;
			// A missing sovc is read as 0, and 0 is reported as the off value instead of a zero
			// voltage.
			IQualifiedDouble value = traits.CreateAutoRangingVsValue(this.sovc == null ? 0.0 : this.sovc.Buffer.Voltage);
			if (value.Value == 0.0)
				return SetupIntrinsic.CreateOutputVoltageComparisonOff();
			return value;
		}

		/// <summary>
		/// Sets the Output Voltage Comparison.
		/// </summary>
		/// <param name="value"></param>
		protected void SetOutputVoltageComparison(IQualifiedDouble value)
		{
			SmuTraits traits = this.Unit.Traits;
			if (null == this.sovc)	// -> ! traits.OutputVoltageComparisonApplicable
				return;
			// A null value stores 0, which switches comparison off; any other value goes through
			// AbsClip against the unit's maximum.
			this.sovc.Buffer.Voltage = null == value ? 0.0 : InstrumentalSetting.AbsClip(value.Value, traits.GetMaxOutputVoltageComparison());
		}

		/// <summary>
		/// Gets sweep polarity limitation.
		/// </summary>
		/// <returns>sweep polarity limitation.</returns>
		protected LimitationByPolarity GetLimitationByPolarity()
		{
			return this.polarityFilter.LimitationByPolarity;
		}

		/// <summary>
		/// Sets sweep polarity limitation. When polarities of the Start and Stop with new sweep
		/// polarity mode are no longer matches, the faulty value set to zero else set to the nearest
		/// applicable value.
		/// </summary>
		/// <param name="limitationByPolarity">new limitation.</param>
		protected void SetLimitationByPolarity(LimitationByPolarity limitationByPolarity)
		{
			// The limitation is stored first, so the clipping below already uses the new rule.
			this.polarityFilter.LimitationByPolarity = limitationByPolarity;
			// Adjust Start and Stop when crossing over zero depending on a sweep polarity restriction.
			SetStart(this.polarityFilter.Clip(GetStart()));
			SetStop(this.polarityFilter.Clip(GetStop()));
		}

		/// <summary>
		/// Gets array of available Output Voltage Comparison values.
		/// </summary>
		/// <returns>available Output Voltage Comparison values.</returns>
		protected IQualifiedDouble[] GetOutputVoltageComparisons()
		{
			// The list comes straight from the unit traits and does not depend on the current
			// setting.
			return this.Unit.Traits.GetTypicalOutputVoltageComparisons();
		}

		/// <summary>
		/// The electricity of quantity of a step.
		/// </summary>
		/// <returns></returns>
		protected IQualifiedDouble GetStep()
		{
			// A step exists only for a linear sweep; any other mode returns an invalid value.
			ISweepSetting sweepSetting = this.stepping.PredicateSweepSetting();
			if (sweepSetting.Mode is LinearSweepMode)
			{
				IQualifiedDouble step = CreateAutoRangingStep();
				step.Value = InstrumentalSetting.GetLinearStep(GetStart().Value, GetStop().Value, sweepSetting.StepCount);
				return step;
			}
			return InstrumentalSetting.CreateInvalidQualifiedDouble();
		}

		/// <summary>
		/// Gets a new instance of a Vm data decoder.
		/// </summary>
		/// <param name="vDatum"></param>
		/// <returns></returns>
		protected ChannelDataDecoder CreateVmDataDecoder(DatumDescriptor vDatum)
		{
			return Unit.CreateVmDataDecoder(vDatum).SetAdcType(AdcType.HsAdc);
		}

		/// <summary>
		/// Gets a new instance of an Im data decoder.
		/// </summary>
		/// <param name="iDatum"></param>
		/// <returns></returns>
		protected ChannelDataDecoder CreateImDataDecoder(DatumDescriptor iDatum)
		{
			AdcType adcType = aad.Buffer.AdcType;
			// The ADC type selected in aad decides which context ADC setting applies; if that
			// setting is null, the decoder is built without an explicit ranging and setting.
			Ait ait = adcType is HsAdcType ? Context.HsAdcSetting : Context.HrAdcSetting;
			return (ait == null ? Unit.CreateImDataDecoder(iDatum) : Unit.CreateImDataDecoder(iDatum, SmuImRanging.ImAuto, ait)).SetAdcType(adcType);
		}

		/// <summary>
		/// Predicates a measurement range for an interlaced sweep.
		/// </summary>
		/// <param name="start">start boundary for an interlaced sweep.</param>
		/// <param name="stop">stop boundary for an interlaced sweep.</param>
		protected void PredicateInterlacedRange(ref double start, ref double stop)
		{
			ISweepSetting sweepSetting = this.stepping.PredicateSweepSetting();
			// A log sweep uses the exponential predicate; every other mode uses the linear one.
			if (sweepSetting.Mode is LogSweepMode)
				new ExponentialInterlacedSweepRangePredicate().Predicate(sweepSetting.StepCount, sweepSetting.Interlacing, ref start, ref stop);
			else
				new LinearInterlacedSweepRangePredicate().Predicate(sweepSetting.StepCount, sweepSetting.Interlacing, ref start, ref stop);
		}

		#endregion

		#region Service Methods
		/// <summary>
		/// Values are copied through the raw hooks, without locking, polarity clipping or sign
		/// correction, in the order power compliance, compliance, stop, start, sweep range, output
		/// order.
		/// </summary>
		protected static void Adopt(SmuPrimarySweepChannelSetting adopter, SmuPrimarySweepChannelSetting adoptee)
		{
			adopter.SetPowerCompliance(adoptee.GetPowerCompliance());
			adopter.SetCompliance(adoptee.GetCompliance());
			adopter.SetStop(adoptee.GetStop());
			adopter.SetStart(adoptee.GetStart());
			adopter.SetSweepRange(adoptee.GetSweepRange());
			adopter.SetOutputOrder(adoptee.GetOutputOrder());
		}
		#endregion

		#region Private Methods
		private void ConformStartToSweepMode()
		{
			// After stop changes, stop is the pivot, so start follows the stop's sign.
			ConformSweepRangeToSweepMode(GetStop());
		}
		private void ConformStopToSweepMode()
		{
			ConformSweepRangeToSweepMode(GetStart());
		}
		private void ConformSweepRangeToSweepMode()
		{
			ConformSweepRangeToSweepMode(null);
		}
		private void ConformSweepRangeToSweepMode(IQualifiedDouble pivot)
		{
			// Only a log sweep needs this correction; in a linear sweep nothing changes.
			if (this.stepping.PredicateSweepSetting().Mode is LogSweepMode)
			{
				IQualifiedDouble start = GetStart();
				IQualifiedDouble stop = GetStop();
				// A positive product means both endpoints are nonzero and share a sign, so nothing
				// is altered; a zero endpoint or opposite signs go on.
				if (0.0 < (start.Value * stop.Value))
					return;
				// For example, with no pivot, start 0 and stop -3: |0| < |-3| gives the sign -1,
				// so start 0 is replaced by the pivot value and stop is left as it is.
				int ps = null == pivot ? (Math.Abs(start.Value) < Math.Abs(stop.Value) ? Math.Sign(stop.Value) : Math.Sign(start.Value)) : Math.Sign(pivot.Value);	// pivot sign value.
				// A zero sign, from a zero pivot or endpoint, defaults to positive.
				pivot = CreateSource(ps == 0 ? 1 : ps);
				// AlterSign changes the object returned by GetStart in place, and SetStart writes
				// it back only when it changed.
				if (AlterSign(start, pivot))
					SetStart(start);
				if (AlterSign(stop, pivot))
					SetStop(stop);
			}
		}
		/// <summary>
		/// When value and pivot already share a sign, it returns false; a zero value takes the
		/// pivot's value, and any other value is negated.
		/// </summary>
		private static bool AlterSign(IQualifiedDouble value, IQualifiedDouble pivot)
		{
			if (value.Value * pivot.Value > 0.0)
				return false;
			if (value.Value == 0.0)
				value.Value = pivot.Value;
			else
				value.Value *= -1.0;
			return true;
		}

		#endregion

		#region Subjects of Transport
		// Xfer with Stream IO.
		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SweepChannelEntry> xfer)
		{
			ISetReader set = null;
			// The channel's settings are a named subset inside the transfer IO.
			xfer.IO.Get(xfer.Entry.ToString(), ref set);

			IElementReader<LimitationByPolarity> limitationByPolarity = null;
			set.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);
			// Limitation and comparison are optional and applied only when present; Write leaves
			// them out when they are None or 0.
			if (null != limitationByPolarity)
				SetLimitationByPolarity(limitationByPolarity.Read(new EnumParser<LimitationByPolarity>()));

			IElementReader<IQualifiedDouble> outputVoltageComparison = null;
			set.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);
			if (null != outputVoltageComparison)
				SetOutputVoltageComparison(outputVoltageComparison.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> powerCompliance = null;
			set.Get(xfer.Entry.PowerCompliance.ToString(), ref powerCompliance);
			// Power compliance, compliance, stop and start are read through the raw hooks, so no
			// clipping or sign correction follows.
			SetPowerCompliance(powerCompliance.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> compliance = null;
			set.Get(xfer.Entry.Compliance.ToString(), ref compliance);
			SetCompliance(compliance.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> stop = null;
			set.Get(xfer.Entry.Stop.ToString(), ref stop);
			// Stop is applied before start, the same order Adopt uses.
			SetStop(stop.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> start = null;
			set.Get(xfer.Entry.Start.ToString(), ref start);
			SetStart(start.Read(new QualifiedDoubleValueParser()));
		}

		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SweepChannelEntry> xfer)
		{
			ISetWriter set = null;
			// Write opens the same named subset that Read uses.
			xfer.IO.Get(xfer.Entry.ToString(), ref set);

			IElementWriter<IQualifiedDouble> start = null;
			set.Get(xfer.Entry.Start.ToString(), ref start);
			// Start, stop, compliance and power compliance are always written, in that order.
			start.Write(new QualifiedDoubleValueTextizer(), GetStart());

			IElementWriter<IQualifiedDouble> stop = null;
			set.Get(xfer.Entry.Stop.ToString(), ref stop);
			stop.Write(new QualifiedDoubleValueTextizer(), GetStop());

			IElementWriter<IQualifiedDouble> compliance = null;
			set.Get(xfer.Entry.Compliance.ToString(), ref compliance);
			compliance.Write(new QualifiedDoubleValueTextizer(), GetCompliance());

			IElementWriter<IQualifiedDouble> powerCompliance = null;
			set.Get(xfer.Entry.PowerCompliance.ToString(), ref powerCompliance);
			powerCompliance.Write(new QualifiedDoubleValueTextizer(), GetPowerCompliance());

			// The comparison is written only when it is not off, so an absent entry means 0 when
			// it is read back.
			if (GetOutputVoltageComparison().Value != 0.0)
			{
				IElementWriter<IQualifiedDouble> outputVoltageComparison = null;
				set.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);
				outputVoltageComparison.Write(new QualifiedDoubleValueTextizer(), GetOutputVoltageComparison());
			}

			// The limitation is written only when it is not None, matching Read's optional
			// handling.
			if (GetLimitationByPolarity() != LimitationByPolarity.None)
			{
				IElementWriter<LimitationByPolarity> limitationByPolarity = null;
				set.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);
				limitationByPolarity.Write(new EnumTextizer<LimitationByPolarity>(), GetLimitationByPolarity());
			}
		}
		#endregion

		/// <summary>
		/// These buffers belong to this instance; ssrx and sovc may be null depending on the unit.
		/// </summary>
		private Command<Ssrx> ssrx;
		private Command<Fl> fl;
		private Command<Sovc> sovc;
		private Command<Cmm> cmm;
		private Command<Aad> aad;
		private Command<Ri> ri;
		private Command<Rv> rv;
		/// <summary>
		/// The sweep predicate is shared with clones and supplies the sweep mode, step count and
		/// interlacing.
		/// </summary>
		protected readonly ISmuSweepPredicate stepping;
		/// <summary>
		/// The key is the factory used to create samplers for copies; the value is this instance's
		/// sampling switch.
		/// </summary>
		private KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch> sampling;
		/// <summary>
		/// The filter holds the polarity limitation used to clip start and stop values.
		/// </summary>
		private PolarityFilter polarityFilter;
	}
}
