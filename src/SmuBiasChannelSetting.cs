/*
 * Abstract base for an SMU channel that applies a constant bias, built from a fixed set of
 * per-channel instrument command caches plus a direct-sampling switch and a polarity filter.
 * Subclasses keep the source, compliance, ranges and output order behind the abstract hooks.
 * Interface members wrap those hooks in lock(this.sync), and the interface Source setter also
 * clips by polarity. The Select methods choose data decoders and set the measurement mode of the
 * Cmm cache, CollectSetting emits the caches in a fixed order, ConformToUnit rebinds them when the
 * unit changes, and Read/Write move the bias values to and from a settings set.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using System;
	using System.Collections.Generic;

	using Agilent.B1500.DataModels;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
	using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
	using Agilent.B1500.Transport;

	public abstract class SmuBiasChannelSetting : ChannelSetting<Smu>, ISmuBiasChannelSetting, ISmuOperationRangePredicate, IOutputOrderPredicate, ISmuDataSelector, ISmuDirectSamplingOperator, ISmuDirectSampling, IPolarityFilter
	{
		// optional commands
		Command<Ssrx> ssrx = null;
		/// <summary>
		/// Sovc and Sopc are optional: when null they are left out of CollectSetting, and
		/// ConformToUnit sets them to null for units where output voltage comparison does not
		/// apply.
		/// </summary>
		Command<Sovc> sovc = null;
		Command<Sopc> sopc = null;

		/// <summary>
		/// These caches are created in the constructor and are always added by CollectSetting.
		/// </summary>
		Command<Fl>                   fl;
		Command<Cmm>                  cmm;
		Command<Aad>                  aad;
		Command<Ri>                   ri;
		Command<Rv>                   rv;
		/// <summary>
		/// The factory is kept as the key so that the copy constructor can create a fresh sampler
		/// for the copy.
		/// </summary>
		KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>  sampling;

		// specific constraints
		PolarityFilter polarityFilter;

		// interfaces
		public abstract void PredicateVRange(ref double minimum, ref double maximum);
		public abstract void PredicateIRange(ref double minimum, ref double maximum);

		protected abstract bool TestSettingStillness();

		protected abstract int GetOutputOrder();
		protected abstract void SetOutputOrder(int value);
		
		protected abstract IDescriptor GetSourceRange();
		protected abstract void SetSourceRange(IDescriptor value);

		protected abstract IDescriptorSet GetSourceRanges();

		protected abstract IQualifiedDouble GetSource();
		protected abstract void SetSource(IQualifiedDouble value);

		protected abstract IQualifiedDouble[] GetSources();

		protected abstract IDescriptor GetComplianceRange();
		protected abstract void SetComplianceRange(IDescriptor value);

		protected abstract IDescriptorSet GetComplianceRanges();

		protected abstract IQualifiedDouble GetCompliance();
		protected abstract void SetCompliance(IQualifiedDouble value);

		protected abstract IQualifiedDouble[] GetCompliances();

		protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum);
		protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source);

		/// <summary>
		/// Every cache starts bound to the unit's channel. Sovc and Sopc start at 0.0, Cmm starts
		/// in compliance-side mode, Aad uses the high-speed ADC, and current and voltage ranging
		/// are both auto. A null samplerFactory throws through ThrowForNull before Create is
		/// called.
		/// </summary>
		protected SmuBiasChannelSetting(ISetupContext context, Smu smu, ISmuDirectSamplerFactory samplerFactory)
			: base(context, smu)
		{
			this.ssrx = new Command<Ssrx>(new Ssrx(smu.Channel, Switch.Off));
			this.fl = new Command<Fl>(new Fl(Switch.Off, smu.Channel));
			this.sovc = new Command<Sovc>(new Sovc(smu.Channel, 0.0));
			this.sopc = new Command<Sopc>(new Sopc(smu.Channel, 0.0));

			this.cmm = new Command<Cmm>();
			this.cmm.Buffer.Channel = smu.Channel;
			this.cmm.Buffer.Mode = Cmm.Modes.ComplianceSide;

			this.aad = new Command<Aad>();
			this.aad.Buffer.Channel = smu.Channel;
			this.aad.Buffer.AdcType = AdcType.HsAdc;

			this.ri = new Command<Ri>();
			this.ri.Buffer.Channel = smu.Channel;
			this.ri.Buffer.Ranging = SmuImRanging.ImAuto;

			this.rv = new Command<Rv>();
			this.rv.Buffer.Channel = smu.Channel;
			this.rv.Buffer.Ranging = SmuVmRanging.VmAuto;

			this.sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(
				samplerFactory, new SmuDirectSamplingSwitch(Typesafe.ThrowForNull(samplerFactory).Create(context, this.Unit)));

			this.polarityFilter = new PolarityFilter();
		}

		protected SmuBiasChannelSetting(SmuBiasChannelSetting x)
			: base(x)
		{
			// Optional caches are cloned only when present, so an omitted command stays omitted in
			// the copy.
			this.ssrx   = x.ssrx == null ? null : Typesafe.Clone(x.ssrx);
			this.fl     = Typesafe.Clone(x.fl);
			this.sovc  = x.sovc == null ? null : Typesafe.Clone(x.sovc);
			this.sopc  = x.sopc == null ? null : Typesafe.Clone(x.sopc);

			this.cmm = Typesafe.Clone(x.cmm);
			this.aad = Typesafe.Clone(x.aad);
			this.ri  = Typesafe.Clone(x.ri);
			this.rv  = Typesafe.Clone(x.rv);
			// The copy gets its own sampler from the factory and its own filter, keeping the
			// source's choices.
			this.sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(x.sampling.Key, new SmuDirectSamplingSwitch(x.sampling.Key.Create(this.Context, this.Unit), x.sampling.Value));

			this.polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
		}

		// ISmuBiasChannelSetting
		IDescriptor ISmuBiasChannelSetting.SourceRange
		{
			// Interface accessors take the sync lock. The public properties below call the same
			// hooks without taking it.
			get { lock (this.sync) { return this.GetSourceRange(); } }
			set { lock (this.sync) { this.SetSourceRange(Typesafe.ThrowForNull(value)); } }
		}
		IDescriptorSet ISmuBiasChannelSetting.SourceRanges
		{
			get { lock (this.sync) { return this.GetSourceRanges(); } }
		}
		IQualifiedDouble ISmuBiasChannelSetting.Source
		{
			get { lock (this.sync) { return this.GetSource(); } }
			// A new source passes through the polarity filter before it is stored. The public
			// Source setter skips both the clipping and the lock.
			set { lock (this.sync) { this.SetSource(this.polarityFilter.Clip(Typesafe.ThrowForNull(value))); } }
		}
		public IQualifiedDouble Source
		{
			get { return this.GetSource(); }
			set { this.SetSource(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuBiasChannelSetting.Sources
		{
			// The typical source values are filtered by the same polarity rule, so the list
			// offered matches what the setter would accept.
			get { lock (this.sync) { return this.polarityFilter.Clip(this.GetSources()); } }
		}
		IDescriptor ISmuBiasChannelSetting.ComplianceRange
		{
			get { lock (this.sync) { return this.GetComplianceRange(); } }
			set { lock (this.sync) { this.SetComplianceRange(Typesafe.ThrowForNull(value)); } }
		}
		IDescriptorSet ISmuBiasChannelSetting.ComplianceRanges
		{
			get { lock (this.sync) { return this.GetComplianceRanges(); } }
		}
		IQualifiedDouble ISmuBiasChannelSetting.Compliance
		{
			get { lock (this.sync) { return this.GetCompliance(); } }
			set { lock (this.sync) { this.SetCompliance(Typesafe.ThrowForNull(value)); } }
		}
		public IQualifiedDouble Compliance
		{
			get { return this.GetCompliance(); }
			set { this.SetCompliance(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuBiasChannelSetting.Compliances
		{
			get { lock (this.sync) { return this.GetCompliances(); } }
		}
		IQualifiedDouble ISmuBiasChannelSetting.OutputVoltageComparison
		{
			get { lock (this.sync) { return this.GetOutputVoltageComparison(); } }
			set { lock (this.sync) { this.SetOutputVoltageComparison(Typesafe.ThrowForNull(value)); } }
		}
		public IQualifiedDouble OutputVoltageComparison
		{
			get { return this.GetOutputVoltageComparison(); }
			set { this.SetOutputVoltageComparison(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuBiasChannelSetting.OutputVoltageComparisons
		{
			get { lock (this.sync) { return this.GetOutputVoltageComparisons(); } }
		}
		public int OutputOrder
		{
			get { return this.GetOutputOrder(); }
			set { this.SetOutputOrder(value); }
		}
		public bool TestStillness()
		{
			return this.TestSettingStillness();
		}

		// ISmuDirectSampling (ISmuBiasChannelSetting member)
		bool ISmuDirectSampling.Supporting
		{
			// Support is read from the switch's Operable flag, which is separate from whether
			// sampling is enabled.
			get { lock (this.sync) { return this.sampling.Value.Operable; } }
		}
		bool ISmuDirectSampling.Enabled
		{
			get { lock (this.sync) { return this.sampling.Value.Enabled; } }
			set { lock (this.sync) { this.sampling.Value.Enabled = value; } }
		}
		ISmuDirectSamplerSetting ISmuDirectSampling.Setting
		{
			// Setting, Buffer and Operation all return the same sampler object under different
			// interfaces, without locking.
			get { return this.sampling.Value.Sampler; }
		}
		ISmuDirectSamplerBuffer<double,double> ISmuDirectSampling.Buffer
		{
			get { return this.sampling.Value.Sampler; }
		}

		// SetupInstrumentalSetting<Channel>
		public void SelectVI(DatumDescriptor vDatum, DatumDescriptor iDatum,
			out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			Typesafe.ThrowForNull(vDatum);
			Typesafe.ThrowForNull(iDatum);
			
			channel = this.Unit.Channel;

			// If the unit can monitor in Tracking mode, the decoders need no generator and Cmm is
			// switched to Tracking. Otherwise the subclass overload supplies a generator and Cmm
			// returns to compliance-side mode.
			if (this.Traits.GetMonitorables().Contains(Cmm.Modes.Tracking))
			{
				decoders = this.CreateDecoders(vDatum, iDatum);
				generator = null;
				this.cmm.Buffer.Mode = Cmm.Modes.Tracking;
			}
			else
			{
				decoders = this.CreateDecoders(vDatum, iDatum, out generator);
				this.cmm.Buffer.Mode = Cmm.Modes.ComplianceSide;
			}
		}
		public void SelectV(DatumDescriptor vDatum,
			out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			channel = this.Unit.Channel;
			// Voltage-only measurement: ThrowForNull rejects a null datum here, and Cmm switches
			// to voltage measurement.
			decoders = new ChannelDataDecoder[]{ this.CreateVmDataDecoder(Typesafe.ThrowForNull(vDatum)) };
			generator = null;

			this.cmm.Buffer.Mode = Cmm.Modes.VoltageMeasurement;
		}
		public void SelectI(DatumDescriptor iDatum,
			out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
		{
			channel = this.Unit.Channel;
			// Current-only counterpart of SelectV, switching Cmm to current measurement.
			decoders = new ChannelDataDecoder[]{ this.CreateImDataDecoder(Typesafe.ThrowForNull(iDatum)) };
			generator = null;

			this.cmm.Buffer.Mode = Cmm.Modes.CurrentMeasurement;
		}
		public void ComplyToPower(double power)
		{
			// Only the magnitude is used, so a limit of -0.1 W acts as 0.1 W.
			power = System.Math.Abs(power);
			// Where output voltage comparison applies, the limit is kept in Sopc and created if it
			// is absent. Otherwise Sopc is dropped and the compliance is lowered instead.
			if (this.Traits.OutputVoltageComparisonApplicable)
			{
				if (this.sopc == null)
				{
					this.sopc = new Command<Sopc>(new Sopc(this.Unit.Channel, power));
				}
				else
				{
					this.sopc.Buffer.Power = power;
				}
			}
			else
			{
				this.sopc = null;
				// A zero power limit leaves the compliance unchanged.
				if (0.0 < power)
				{
					this.ConformToPower(power);
				}
			}
		}
		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ConstantChannelEntry> xfer)
		{
			ISetReader channelSet = null;
			// Source and compliance are read without a null check, so they must be present in the
			// set. The output voltage comparison and the polarity limitation are read only when
			// present.
			xfer.IO.Get(xfer.Entry.ToString(), ref channelSet);

			IElementReader<IQualifiedDouble> value = null;
			channelSet.Get(xfer.Entry.Source.ToString(), ref value);
			this.SetSource(value.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> compliance = null;
			channelSet.Get(xfer.Entry.Compliance.ToString(), ref compliance);
			this.SetCompliance(compliance.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> outputVoltageComparison = null;
			channelSet.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);
			if (outputVoltageComparison != null)
			{
				this.SetOutputVoltageComparison(outputVoltageComparison.Read(new QualifiedDoubleValueParser()));
			}

			IElementReader<LimitationByPolarity> limitationByPolarity = null;
			channelSet.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);
			if (limitationByPolarity != null)
			{
				// This runs after the source is read, so the loaded source is re-clipped by the
				// loaded polarity limitation.
				this.SetLimitationByPolarity(limitationByPolarity.Read(new EnumParser<LimitationByPolarity>()));
			}

			// no read Source Range
			// no read Compliance Range
		}
		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ConstantChannelEntry> xfer)
		{
			ISetWriter channelSet = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref channelSet);

			IElementWriter<IQualifiedDouble> value = null;
			channelSet.Get(xfer.Entry.Source.ToString(), ref value);
			value.Write(new QualifiedDoubleValueTextizer(), this.GetSource());

			IElementWriter<IQualifiedDouble> compliance = null;
			channelSet.Get(xfer.Entry.Compliance.ToString(), ref compliance);
			compliance.Write(new QualifiedDoubleValueTextizer(), this.GetCompliance());

			// The output voltage comparison and the polarity limitation are written only when set.
			// This matches Read, which treats both as optional.
			if (this.GetOutputVoltageComparison().Value != 0.0)
			{
				IElementWriter<IQualifiedDouble> outputVoltageComparison = null;
				channelSet.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);
				outputVoltageComparison.Write(new QualifiedDoubleValueTextizer(), this.GetOutputVoltageComparison());
			}

			if (this.GetLimitationByPolarity() != LimitationByPolarity.None)
			{
				IElementWriter<LimitationByPolarity> limitationByPolarity = null;
				channelSet.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);
				limitationByPolarity.Write(new EnumTextizer<LimitationByPolarity>(), this.GetLimitationByPolarity());
			}
			// no write Source Range
			// no write Compliance Range
		}

		// SmuBiasChannelSetting
		ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation
		{
			get { return this.sampling.Value.Sampler; }
		}
		ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend()
		{
			// Suspend and Resume return this, so calls can be chained.
			this.sampling.Value.Suspend();
			return this;
		}
		ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume()
		{
			this.sampling.Value.Resume();
			return this;
		}
		LimitationByPolarity IPolarityFilter.LimitationByPolarity
		{
			get { lock (this.sync) { return this.GetLimitationByPolarity(); } }
			set { lock (this.sync) { this.SetLimitationByPolarity(value); } }
		}

		/// <summary>
		/// SelectVI and ComplyToPower read traits through this overridable property, while
		/// ConformToUnit and the output-voltage-comparison helpers read Unit.Traits directly.
		/// </summary>
		protected virtual SmuTraits Traits
		{
			get { return this.Unit.Traits; }
		}

		protected override void CollectSetting(List<ICommandCache> commands)
		{
			// Commands are emitted in this order: Ssrx, Fl, Sovc and Sopc when present, then Cmm,
			// Aad, Ri and Rv, and finally the sampler's own commands.
			if (this.ssrx != null) commands.Add(this.ssrx);
			commands.Add(this.fl);
			if (this.sovc != null) commands.Add(this.sovc);
			if (this.sopc != null) commands.Add(this.sopc);
			commands.Add(this.cmm);
			commands.Add(this.aad);
			commands.Add(this.ri);
			commands.Add(this.rv);
			this.sampling.Value.Sampler.Collect(commands);
		}

		protected override void ConformToUnit(Smu unit)
		{
			// Ssrx is dropped for an AsHrSmu and recreated with Switch.Off for other units. Fl is
			// also recreated off.
			this.ssrx = unit is AsHrSmu ? null : new Command<Ssrx>(new Ssrx(unit.Channel, Switch.Off));
			this.fl   = new Command<Fl>(new Fl(Switch.Off, unit.Channel));
			// An existing Sovc voltage carries over, clipped with AbsClip against the new unit's
			// maximum. A missing one starts at 0.0.
			this.sovc = !unit.Traits.OutputVoltageComparisonApplicable
				? null
				: new Command<Sovc>(new Sovc(unit.Channel, this.sovc == null ? 0.0 : InstrumentalSetting.AbsClip(this.sovc.Buffer.Voltage, unit.Traits.GetMaxOutputVoltageComparison())));
			// Sopc always restarts at 0.0, so a power limit set earlier is not carried to the new
			// unit.
			this.sopc = !unit.Traits.OutputVoltageComparisonApplicable
				? null
				: new Command<Sopc>(new Sopc(unit.Channel, 0.0));
				
			// Cmm returns to compliance-side mode. Aad keeps its ADC type, and Ri and Rv keep
			// their ranging; only their channel changes.
			this.cmm.Buffer.Channel = unit.Channel;
			this.cmm.Buffer.Mode = Cmm.Modes.ComplianceSide;
			this.aad.Buffer.Channel = unit.Channel;
			this.ri.Buffer.Channel = unit.Channel;
			this.rv.Buffer.Channel = unit.Channel;

			this.sampling.Value.Assign(unit);
		}
		protected virtual void ConformToPower(double power)
		{
			// The compliance is replaced only if the power-derived value is smaller in magnitude.
			// For example, with a 2 V source, a 0.1 A compliance and a 0.1 W limit, x becomes
			// 0.05, which is below 0.1, so the compliance becomes 0.05.
			var c = this.GetCompliance(); double x = c.Value;
			this.ConformToPower(power, this.GetSource().Value, ref x);
			if (System.Math.Abs(x) < System.Math.Abs(c.Value)) { c.Value = x; this.SetCompliance(c); }
		}
		protected ChannelDataDecoder CreateVmDataDecoder(DatumDescriptor vDatum)
		{
			// Voltage decoders are always tagged with the high-speed ADC, whatever Aad selects.
			return this.Unit.CreateVmDataDecoder(vDatum).SetAdcType(AdcType.HsAdc);
		}
		protected ChannelDataDecoder CreateImDataDecoder(DatumDescriptor iDatum)
		{
			// The ADC type comes from Aad and chooses between the context's high-speed and
			// high-resolution Ait settings. Without an Ait the unit's default current decoder is
			// used; with one, the decoder uses auto ranging and that Ait.
			var adcType = this.aad.Buffer.AdcType;
			Ait ait = (adcType is HsAdcType) ? base.Context.HsAdcSetting : base.Context.HrAdcSetting;

			return ((ait == null)
				? this.Unit.CreateImDataDecoder(iDatum)
				: this.Unit.CreateImDataDecoder(iDatum, SmuImRanging.ImAuto, ait)).SetAdcType(adcType);
		}
		protected void ConformToPower(double power, double source, ref double compliance)
		{
			// With a zero source there is no current to derive, so the compliance stays as it is
			// and no division by zero happens.
			if (source != 0.0) compliance = System.Math.Abs(power / source);
		}
		protected IQualifiedDouble GetOutputVoltageComparison()
		{
			var traits = this.Unit.Traits;
			// A missing Sovc counts as 0.0. A zero value is reported as the comparison-off value
			// rather than as a number.
			var vc = traits.CreateAutoRangingVsValue(this.sovc == null ? 0.0 : this.sovc.Buffer.Voltage);
			return vc.Value == 0.0 ? SetupIntrinsic.CreateOutputVoltageComparisonOff() : vc;
		}
		protected void SetOutputVoltageComparison(IQualifiedDouble value)
		{
			var traits = this.Unit.Traits;
			// This does nothing when Sovc is absent, which is the case for units where the
			// comparison does not apply. A null value resets the voltage to 0.0.
			if (this.sovc == null) return;
			this.sovc.Buffer.Voltage = value == null ? 0.0 : InstrumentalSetting.AbsClip(value.Value, traits.GetMaxOutputVoltageComparison());
		}
		protected LimitationByPolarity GetLimitationByPolarity()
		{
			return this.polarityFilter.LimitationByPolarity;
		}
		protected void SetLimitationByPolarity(LimitationByPolarity limitationByPolarity)
		{
			this.polarityFilter.LimitationByPolarity = limitationByPolarity;
			// Changing the limitation re-clips the current source at once, so the stored source
			// never contradicts the filter.
			this.SetSource(this.polarityFilter.Clip(this.GetSource()));
		}
		protected IQualifiedDouble[] GetOutputVoltageComparisons()
		{
			return this.Unit.Traits.GetTypicalOutputVoltageComparisons();
		}

		// utility for implementation
		protected static void Adopt(SmuBiasChannelSetting adopter, SmuBiasChannelSetting adoptee)
		{
			// Copies compliance, source, source range and output order in that order through the
			// raw hooks. It takes no lock and applies no polarity clipping.
			adopter.SetCompliance(adoptee.GetCompliance());
			adopter.SetSource(adoptee.GetSource());
			adopter.SetSourceRange(adoptee.GetSourceRange());
			adopter.SetOutputOrder(adoptee.GetOutputOrder());
		}
	}
}
