/*
 * Holds the timing settings of an SMU pulse measurement as cached instrument commands and keeps
 * aperture time, pulse period and measurement delay consistent with each other and with channel
 * timings supplied through the ChannelTimingPredicate given to Associate. Each setter clamps and
 * rounds its own value, then runs Conform steps in a fixed order so that later steps see the
 * earlier corrections. A period or measurement delay of 0 means automatic, and the getters then
 * return the traits' auto values instead of 0. CollectSetting hands all ten commands to the base
 * class, and Read/Write move aperture time, period and delay through the transfer entry.
 */
using System;
using System.Collections.Generic;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest {
	/// <summary>Provides common setting handling for pulse measurements.</summary>
	/// <remarks>
	/// This class is designed to use in VSMU pulse measurements including VSMU triple sweep
	/// pulse measurements.
	///	Some setups are specific to VSMU, and then differ for HRSMU.
	/// </remarks>
	public class SmuPulseCommonSetting : InstrumentalSetting, ISmuPulseCommonSetting, ISmuMonitorCommonSetting, ISmuMeasurementCommonSetting, IInstrumentalSetting, ISmuMeasurementTiming, ISmuPulseTimingConformable, ISmuDirectSamplingTiming {

		/// <summary>
		/// Supplies per-channel pulse timings; the Predicate methods pass true when they need peak
		/// times and false when collecting minimum periods.
		/// </summary>
		public delegate IList<ISmuPulseChannelTiming> ChannelTimingPredicate(bool enabled);

		/// <summary>
		/// Fixed time reported as the direct sampling origin, qualified with the measurement-delay
		/// resolution.
		/// </summary>
		private const double periodicDelay = 0.00011;

		/// <summary>
		/// Limits, resolutions, typical and auto values for period, duty cycle and measurement
		/// delay, taken from SmuPulseTimingTraits.VirtualSmu in the constructor.
		/// </summary>
		private SmuPulseTimingTraits.PeriodTraits periodTraits;
		private SmuPulseTimingTraits.DutyCycleTraits dutyCycleTraits;
		private SmuPulseTimingTraits.MeasurementDelayTraits measurementDelayTraits;

		/// <summary>
		/// Command caches for the instrument settings; CollectSetting hands each of them to the
		/// base class.
		/// </summary>
		private readonly Command<Mm28> mm28;
		private readonly Command<Wncc> wncc;
		private readonly Command<Wat> watSource;
		private readonly Command<Wat> watMonitor;
		private readonly Command<Wm> wm;
		private readonly Command<Errmsk> errmsk;
		private readonly Command<AitPulsedHsTime> ait;
		private readonly Command<Mcpt> mcpt;
		private readonly Command<XxParam3> dataReady;
		private readonly Command<XxParam4> speedControl;

		/// <summary>
		/// Never null: the constructor and Associate both fall back to PredicateNoChannelTiming,
		/// whose empty list makes the first peak end double.MaxValue and the minimum period 0.
		/// </summary>
		private ChannelTimingPredicate channelTiming;

		private ISmuDirectSamplingCommonOperator directSampling;
		
		public SmuPulseCommonSetting(ISetupContext context) : base(context) {
			this.periodTraits = SmuPulseTimingTraits.VirtualSmu.Period;
			this.dutyCycleTraits = SmuPulseTimingTraits.VirtualSmu.DutyCycle;
			this.measurementDelayTraits = SmuPulseTimingTraits.VirtualSmu.MeasurementDelay;

			this.mm28 = new Command<Mm28>();
			this.wncc = new Command<Wncc>();
			this.watSource = new Command<Wat>();
			// The two Wat caches differ only in the Type set here.
			this.watSource.Buffer.Type = Wat.Types.SourceSettlingTime;
			this.watMonitor = new Command<Wat>();
			this.watMonitor.Buffer.Type = Wat.Types.MonitorWaitTimeoutTimer;
			this.wm = new Command<Wm>();
			this.wm.Buffer.AutoSweepAbort = AutoSweepAbortSwitch.Off;
			this.wm.Buffer.PostSweepOutput = PostSweepOutput.StartValue;
			this.errmsk = new Command<Errmsk>();
			this.errmsk.Buffer.ErrorCode = new ErrorCode(227);
			this.errmsk.Buffer.ErrorReport = Errmsk.ErrorReports.OutagePerEvent;
			this.ait = new Command<AitPulsedHsTime>();
			this.mcpt = new Command<Mcpt>();
			// Delay 0 and period 0 start both values in automatic mode.
			this.mcpt.Buffer.MeasurementDelay = 0;
			this.mcpt.Buffer.Period = 0; // means auto minimize
			this.dataReady = new Command<XxParam3>(new XxParam3(XxParam3.Mode.Handshake));
			this.speedControl = new Command<XxParam4>(new XxParam4(XxParam4.Mode.Initial));

			this.channelTiming = this.PredicateNoChannelTiming;

			// The direct sampling setting receives this instance, so it can read the
			// ISmuDirectSamplingTiming values below.
			this.directSampling = new SmuDirectSamplingCommonSetting(context, this);
		}
		#region.Service Interface Implementations

		/// <summary>
		/// Interface members take the sync lock around each get and set; setters reject a null
		/// value through ThrowForNull.
		/// </summary>
		IQualifiedDouble ISmuMonitorCommonSetting.ApertureTime {
			get {
				IQualifiedDouble result;
				lock (sync) {
					result = this.GetApertureTime();
				}
				return result;
			}
			set {
				lock (sync) {
					this.SetApertureTime(value.ThrowForNull());
				}
			}
		}

		/// <summary>
		/// Static table, so the lock only serializes with other interface calls.
		/// </summary>
		IQualifiedDouble[] ISmuMonitorCommonSetting.ApertureTimes {
			get {
				IQualifiedDouble[] result;
				lock (sync) {
					result = SmuPulseCommonSetting.GetApertureTimes();
				}
				return result;
			}
		}

		IQualifiedDouble ISmuMonitorCommonSetting.ActualApertureDelay {
			get {
                IQualifiedDouble result;
				lock (sync) {
					result = this.GetActualApertureDelay();
				}
				return result;
			}
		}

		IQualifiedDouble ISmuMonitorCommonSetting.ApertureDelay {
			get {
				IQualifiedDouble result;
				lock (sync) {
					result = this.GetApertureDelay();
				}
				return result;
			}
			set {
				lock (sync) {
					this.SetApertureDelay(value.ThrowForNull());
				}
			}
		}

		IQualifiedDouble[] ISmuMonitorCommonSetting.ApertureDelays {
			get {
				IQualifiedDouble[] result;
				lock (sync) {
					result = this.GetApertureDelays();
				}
				return result;
			}
		}

		ISmuDirectSamplingCommonSetting ISmuMonitorCommonSetting.DirectSampling {
			get {
				return this.directSampling;
			}
		}

		IQualifiedDouble ISmuPulseCommonSetting.PulsePeriod {
			get {
				IQualifiedDouble result;
				lock (sync) {
					result = this.GetPulsePeriod();
				}
				return result;
			}
			set {
				lock (sync) {
					this.SetPulsePeriod(value.ThrowForNull());
				}
			}
		}

		/// <summary>
		/// Typical periods come from the period traits, not from the channel timings.
		/// </summary>
		IQualifiedDouble[] ISmuPulseCommonSetting.PulsePeriods {
			get {
				IQualifiedDouble[] result;
				lock (sync) {
					result = this.periodTraits.TypicalValues.ToArray();
				}
				return result;
			}
		}

		#endregion
		#region.Public Members

		/// <summary>
		/// Unlike the interface properties above, these public members do not take the sync lock.
		/// </summary>
		public IQualifiedDouble HoldTime {
			get {
				return this.GetHoldTime();
			}
			set {
				this.SetHoldTime(value.ThrowForNull());
			}
		}

		/// <summary>
		/// Maps the bool onto the wm switch, which the constructor sets to Off.
		/// </summary>
		public bool AutoSweepAborting {
			get {
				return this.wm.Buffer.AutoSweepAbort.Equals(AutoSweepAbortSwitch.On);
			}
			set {
				this.wm.Buffer.AutoSweepAbort = value ? AutoSweepAbortSwitch.On : AutoSweepAbortSwitch.Off;
			}
		}

		/// <summary>
		/// When PeriodSetting is 0 this is the Value of the traits' auto period, not the
		/// channel-derived minimum that SamplingEnd uses.
		/// </summary>
		public double Interval {
			get {
				return this.GetPulsePeriod().Value;
			}
		}

		ISmuDirectSamplingCommonOperator ISmuMeasurementCommonSetting.DirectSampling {
			get {
				return this.directSampling;
			}
		}

		IQualifiedDouble ISmuDirectSamplingTiming.SamplingOrigin {
			get {
				return Qualify(periodicDelay, this.measurementDelayTraits.Resolution);
			}
		}

		/// <summary>
		/// Ends at the explicit period, or in automatic mode at the largest minimum period among
		/// the channels.
		/// </summary>
		IQualifiedDouble ISmuDirectSamplingTiming.SamplingEnd {
			get {
				return Qualify(this.PredicateActualPeriod(), this.periodTraits.Resolution);
			}
		}

		IQualifiedDouble ISmuDirectSamplingTiming.ApertureEnd {
			get {
				return this.GetActualApertureEnd();
			}
		}

		IQualifiedDouble ISmuDirectSamplingTiming.FirstPeakStart {
			get {
				return this.GetFirstPeakStart();
			}
		}

		IQualifiedDouble ISmuDirectSamplingTiming.LastPeakEnd {
			get {
				return this.GetLastPeakEnd();
			}
		}

		/// <summary>
		/// Returns true only when every cache checked below is still cached; mcpt is not among the
		/// caches checked.
		/// </summary>
		public bool TestStillness() {
			if (!this.mm28.Cached)
				return false;
			if (!this.wncc.Cached)
				return false;
			if (!this.watSource.Cached)
				return false;
			if (!this.watMonitor.Cached)
				return false;
			if (!this.wm.Cached)
				return false;
			if (!this.errmsk.Cached)
				return false;
			if (!this.ait.Cached)
				return false;
			if (!this.dataReady.Cached)
				return false;
			if (!this.speedControl.Cached)
				return false;
			return true;
		}

		/// <summary>
		/// Returns this so the call can be chained; null restores the empty predicate. The Conform
		/// steps are not re-run here; ConformToConstraints does that.
		/// </summary>
		public SmuPulseCommonSetting Associate(ChannelTimingPredicate channelTiming) {
			this.channelTiming = (channelTiming == null) ? this.PredicateNoChannelTiming : channelTiming;
			return this;
		}

		/// <summary>
		/// Order matters: the period is first raised to the channels' minimum, then the aperture is
		/// cut to fit that period, then to the first peak end; the measurement delay is left as is.
		/// </summary>
		void ISmuPulseTimingConformable.ConformToConstraints() {
			
			this.ConformPeriodToMinPeriod();
			this.ConformApertureTimeToPeriod();
			this.ConformApertureTimeToFirstPeakEnd();
		}

		public void PresetAdcSetting() {
			// Publishes the current aperture settings to the shared context's HsAdcSetting.
			base.Context.HsAdcSetting = Typesafe.Clone(this.ait.Buffer);
		}

		public void PresetMonitorChannels(Channel[] channels) {
			// A null array throws; an empty array keeps the previously set monitor channels.
			if (channels.ThrowForNull().Length > 0) {
				this.mm28.Buffer.Channels = new ChannelCollection(channels);
			}
		}

		/// <summary>
		/// A missing entry leaves every setting unchanged. Values are applied in the order aperture
		/// time, period, delay, so each setter conforms against the values read before it.
		/// </summary>
		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PulseCommonEntry> xfer) {
			ISetReader reader0 = null;
			xfer.IO.Get(xfer.Entry.ToString(), out reader0);
			if (reader0 == null) {
				return;
			}

			var readerta = default(IElementReader<IQualifiedDouble>);
			reader0.Get(xfer.Entry.MeasurementTime.ToString(), out readerta);
			this.SetApertureTime(readerta.Read(new QualifiedDoubleValueParser()));

			var readerpp = default(IElementReader<IQualifiedDouble>);
			reader0.Get(xfer.Entry.PulsePeriod.ToString(), out readerpp);
			this.SetPulsePeriod(readerpp.Read(new QualifiedDoubleValueParser()));

			var readermd = default(IElementReader<IQualifiedDouble>);
			reader0.Get(xfer.Entry.MeasurementDelay.ToString(), out readermd);
			// A missing measurement-delay element falls back to the traits' auto delay, which
			// SetApertureDelay turns into 0 if its value is not positive.
			this.SetApertureDelay(readermd == null ?
				this.measurementDelayTraits.CreateAutoMeasurementDelay() :
				readermd.Read(new QualifiedDoubleValueParser()));
		}

		/// <summary>
		/// Writes the three values in the order Read expects; a delay of 0 is written as the
		/// traits' auto delay.
		/// </summary>
		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PulseCommonEntry> xfer) {
			ISetWriter writer0 = null;
			xfer.IO.Get(xfer.Entry.ToString(), out writer0);

			var writerta = default(IElementWriter<IQualifiedDouble>);
			writer0.Get(xfer.Entry.MeasurementTime.ToString(), out writerta);
			writerta.Write(new QualifiedDoubleValueTextizer(), this.GetApertureTime());

			var writerpp = default(IElementWriter<IQualifiedDouble>);
			writer0.Get(xfer.Entry.PulsePeriod.ToString(), out writerpp);
			writerpp.Write(new QualifiedDoubleValueTextizer(), this.GetPulsePeriod());

			var writermd = default(IElementWriter<IQualifiedDouble>);
			writer0.Get(xfer.Entry.MeasurementDelay.ToString(), out writermd);
			writermd.Write(new QualifiedDoubleValueTextizer(), this.GetApertureDelay());

		}

		#endregion
		#region.InstrumentalSetting Overriding

		protected override void CollectSetting(List<ICommandCache> commands) {
			commands.Add(mm28);
			commands.Add(wncc);
			commands.Add(watSource);
			commands.Add(watMonitor);
			commands.Add(wm);
			commands.Add(errmsk);
			commands.Add(ait);
			commands.Add(mcpt);
			commands.Add(dataReady);
			commands.Add(speedControl);
		}

		#endregion
		#region.Operations for ait Parameters
		#region.Native Value Handling for Aperture Time

		private double ApertureTimeSetting {
			get {
				return this.ait.Buffer.ApertureTime;
			}
			set {
				this.ait.Buffer.ApertureTime = value;
			}
		}

		#endregion
		#region.Native Value Handling for Hold Time

		private double HoldTimeSetting {
			get {
				return this.mcpt.Buffer.Hold;
			}
			set {
				this.mcpt.Buffer.Hold = value;
			}
		}
		#endregion
		#region.Native Value Handling for Measurement Delay

		private double MeasurementDelaySetting {
			get {
				return this.mcpt.Buffer.MeasurementDelay;
			}
			set {
				this.mcpt.Buffer.MeasurementDelay = value;
			}
		}
		#endregion
		#region.Native Value Handling for Period

		private double PeriodSetting {
			get {
				return this.mcpt.Buffer.Period;
			}
			set {
				this.mcpt.Buffer.Period = value;
			}
		}

		#endregion
		#region.Aperture Time
		
		// Gets the aperture time setting.
		private IQualifiedDouble GetApertureTime() {
			// Qualified at the same fixed 2 µs step that SetApertureTimeInRange rounds to.
			return Qualify(this.ApertureTimeSetting, 2E-6);
		}

		// Sets the aperture time setting.
		private void SetApertureTime(IQualifiedDouble value) {
			// After clamping, the aperture is capped at the first peak end, the period is raised
			// to hold the aperture plus the minimum gap, and the delay is cut so the aperture
			// still ends by the first peak end.
			this.SetApertureTimeInRange(value.Value); //Common
			this.ConformApertureTimeToFirstPeakEnd(); //Common
			this.ConformPeriodToApertureTime(); //VSMU
			this.ConformMeasurementDelayToApertureTime(); //Common
		}

		#endregion
		#region.Actual Aperture Delay

		/// <summary>
		/// In automatic mode the aperture is placed to end at the first peak end: peak end 500 µs
		/// and aperture 100 µs give 400 µs.
		/// </summary>
		private IQualifiedDouble GetActualApertureDelay() {
			if (MeasurementDelaySetting != 0)
				return Qualify(this.MeasurementDelaySetting, this.measurementDelayTraits.Resolution); //Common
			return Qualify(this.PredicateFirstPeakEnd() - this.ApertureTimeSetting, this.measurementDelayTraits.Resolution); //Common
		}
		#endregion
		#region.Actual Aperture End

		/// <summary>
		/// Either delay plus aperture, or in automatic mode the first peak end itself, matching
		/// GetActualApertureDelay.
		/// </summary>
		private IQualifiedDouble GetActualApertureEnd() {
			if (MeasurementDelaySetting != 0)
				return Qualify(this.MeasurementDelaySetting + this.ApertureTimeSetting, this.measurementDelayTraits.Resolution); //Common
			return Qualify(this.PredicateFirstPeakEnd(), this.measurementDelayTraits.Resolution); //Common
		}
		#endregion
		#region.First Peak Start

		/// <summary>
		/// The earlier of the aperture start and the earliest channel peak start; with no channel
		/// peak starts PredicateFirstPeakStart yields double.MaxValue, so the aperture start wins.
		/// </summary>
		private IQualifiedDouble GetFirstPeakStart() {
			double apertureStart;
			if (0 == this.MeasurementDelaySetting)
				apertureStart = this.PredicateFirstPeakEnd() - this.ApertureTimeSetting; //Common
			else
				apertureStart = this.MeasurementDelaySetting;
			return Qualify(Math.Min(apertureStart, this.PredicateFirstPeakStart()), this.measurementDelayTraits.Resolution); //Common
		}
		#endregion
		#region.Last Peak End

		/// <summary>
		/// The later of the aperture end and the latest channel peak end; with no channels
		/// PredicateLastPeakEnd yields double.MinValue, so the aperture end wins.
		/// </summary>
		private IQualifiedDouble GetLastPeakEnd() {
			double apertureEnd;
			if (0 == this.MeasurementDelaySetting)
				apertureEnd = this.PredicateFirstPeakEnd(); //Common
			else
				apertureEnd = this.MeasurementDelaySetting + this.ApertureTimeSetting; //Common
			return Qualify(Math.Max(apertureEnd, this.PredicateLastPeakEnd()), this.measurementDelayTraits.Resolution); //Common
		}
		#endregion
		#region.Aperture Delay

		// Gets the aperture delay setting.
		private IQualifiedDouble GetApertureDelay() {
			// A stored 0 is reported as the traits' auto delay object rather than as 0.
			if (this.MeasurementDelaySetting != 0)
				return Qualify(this.MeasurementDelaySetting, this.measurementDelayTraits.Resolution);
			return this.measurementDelayTraits.CreateAutoMeasurementDelay(); //Common
		}

		// Sets the aperture delay setting.
		private void SetApertureDelay(IQualifiedDouble value) {
			// Clamping comes first so the cap below compares against an in-range value.
			this.SetMeasurementDelayInRange(value.Value); //Common
			this.ConformMeasurementDelayToApertureTime(); //Common
		}
		#endregion
		#region.Aperture Delays

		/// <summary>
		/// Static typicals on the traits type, not the instance traits chosen in the constructor.
		/// </summary>
		private IQualifiedDouble[] GetApertureDelays() {
			return SmuPulseTimingTraits.MeasurementDelayTraits.Typicals.ToArray(); //Common
		}


		#endregion
		#region.Hold Time

		// Gets the hold time setting.
		private IQualifiedDouble GetHoldTime() {
			// Qualified at 10 ms, the step SetHoldTimeInRange rounds to.
			return Qualify(this.HoldTimeSetting, 0.01); //Common
		}

		// Sets the hold time setting.
		private void SetHoldTime(IQualifiedDouble value) {
			this.SetHoldTimeInRange(value.Value); //Common
		}

		#endregion
		#region.Pulse Period

		// Gets the pulse period setting.
		private IQualifiedDouble GetPulsePeriod() {
			if (this.PeriodSetting != 0)
				return Qualify(this.PeriodSetting, this.periodTraits.Resolution);
			return this.periodTraits.CreateAutoPeriod(); //Common
		}

		// Sets the pulse period setting.
		private void SetPulsePeriod(IQualifiedDouble value) {
			// The period is clamped, raised to the channels' minimum, then aperture and delay are
			// cut to fit the new period.
			this.SetPeriodInRange(value.Value); //Common
			this.ConformPeriodToMinPeriod(); //VSMU
			this.ConformApertureTimeToPeriod(); //VSMU
			this.ConformMeasurementDelayToApertureTime(); //VSMU
		}

		#endregion
		#region.Measurement Delay

		private void SetMeasurementDelayInRange(double value) {
			// Zero or negative selects automatic mode (0); otherwise the value is clipped to the
			// traits' range and rounded, so -1 becomes 0.
			MeasurementDelaySetting = 0 >= value ? 0 :
				Round(Clip(value, this.measurementDelayTraits.MinValue, this.measurementDelayTraits.MaxValue),
				this.measurementDelayTraits.Resolution); //Common
		}

		/// <summary>
		/// An automatic delay has nothing to conform.
		/// </summary>
		private void ConformMeasurementDelayToApertureTime() {
			if (0 == this.MeasurementDelaySetting) {
				return;
			}
			// Caps the delay so delay plus aperture stays within the first peak end: peak end 1
			// ms, aperture 300 µs, delay 900 µs gives 700 µs.
			var limit = Round(this.PredicateFirstPeakEnd() - this.ApertureTimeSetting, this.measurementDelayTraits.Resolution);
			if (this.MeasurementDelaySetting > limit) {
				this.MeasurementDelaySetting = limit;
			}
		}
		
		#endregion
		#region.Aperture Time

		private void SetApertureTimeInRange(double value) {
			// Clipped to 2 µs..20 ms on a 2 µs step: 25 ms becomes 20 ms and 1 µs becomes 2 µs.
			this.ApertureTimeSetting = Round(Clip(value, 2e-6 /*fix resolution*/, 20e-3),
				2e-6 /*fix resolution*/);
		}

		// Conforms pulse period setting by aperture time.
		private void ConformPeriodToApertureTime() {
			// An automatic period is not raised.
			if (this.PeriodSetting == 0) {
				return;
			}
			// The period must hold the aperture plus the duty-cycle minimum gap, compared on the 2
			// µs acquisition grid.
			var limit = Round(this.ApertureTimeSetting + this.dutyCycleTraits.MinGapSubthreshold,
				2E-6); //Fix acquisition resolution
			if (Round(this.PeriodSetting, 2E-6) >= limit) {
				return;
			}
			// Rounding to the period resolution can land below the limit; one more resolution step
			// is then added and rounded again so the period reaches the limit.
			this.PeriodSetting = Round(limit, this.periodTraits.Resolution); //Conform to period resolution
			if (Round(this.PeriodSetting, 2E-6) < limit) {
				this.PeriodSetting = Round(limit + this.periodTraits.Resolution,
					this.periodTraits.Resolution); //Conform to Period resolution as double value.
			}
		}
		#endregion
		#region.Period

		// Conforms pulse period setting by minimum confirmed value among all
		// modulated settings.
		private void ConformPeriodToMinPeriod() {
			// Automatic periods are left alone.
			if (this.PeriodSetting == 0) {
				return;
			}
			// The largest channel minimum period; with no channels this is 0, so the period never
			// changes.
			var limit = this.PredicateMinPeriod();
			if (this.PeriodSetting < limit) {
				this.PeriodSetting = limit;
			}
		}

		private void SetHoldTimeInRange(double value) {
			this.HoldTimeSetting = Round(Clip(value, 0, 655.35),
				0.01); //Command dependent minimum step
		}

		private void SetPeriodInRange(double value) {
			// Only exactly 0 keeps automatic mode; a negative value is clipped up to the traits'
			// minimum, unlike the measurement delay.
			this.PeriodSetting = value == 0 ? 0 : Round(Clip(value, this.periodTraits.MinValue, this.periodTraits.MaxValue),
				this.periodTraits.Resolution);
		}

		// Conforms aperture time setting by pulse period.
		private void ConformApertureTimeToPeriod() {
			// With an automatic period there is no bound on the aperture here.
			if (this.PeriodSetting == 0) {
				return;
			}
			// The aperture may use at most the period minus the minimum gap, rounded to 2 µs.
			var limit = Round(this.PeriodSetting - this.dutyCycleTraits.MinGapSubthreshold,
				2E-6); //Fix acquisition resolution
			if (this.ApertureTimeSetting > limit) {
				this.ApertureTimeSetting = limit;
			}
		}

		private void ConformApertureTimeToFirstPeakEnd() {
			// With no channel timings the limit is double.MaxValue, so the aperture is unchanged.
			var limit = this.PredicateFirstPeakEnd();
			if (this.ApertureTimeSetting > limit) {
				this.ApertureTimeSetting = limit;
			}
		}

		private double PredicateMinPeriod() {
			var min = 0d;
			// Passes false, the case the delegate uses when minimum periods are collected.
			var transitions = this.channelTiming(false);
			for (int i = 0; i < transitions.Count; i++)
				min = Math.Max(min, transitions[i].MinPeriod.Value);
			return min;
		}

		// Fetches the earliest peak end among enabled measurements.
		private double PredicateFirstPeakEnd() {
			// double.MaxValue when no enabled channel exists.
			var min = double.MaxValue;
			var transitions = this.channelTiming(true);
			for (int i = 0; i < transitions.Count; i++)
				min = Math.Min(min, transitions[i].PeakEnd.Value);
			return min;
		}

		// Fetches minimum value among peak starts of enabled measurements.
		private double PredicateFirstPeakStart() {
			var min = double.MaxValue;
			var transitions = this.channelTiming(true);
			for (int i = 0; i < transitions.Count; i++) {
				// Channels reporting double.MaxValue as peak start are skipped.
				if (double.MaxValue != transitions[i].PeakStart.Value)
					min = Math.Min(min, transitions[i].PeakStart.Value);
			}
			return min;
		}

		// Fetches last peak end among enabled measurements.
		private double PredicateLastPeakEnd() {
			var max = double.MinValue;
			var transitions = this.channelTiming(true);
			for (int i = 0; i < transitions.Count; i++) {
				// Channels reporting double.MaxValue as peak end are skipped; with none left the
				// result is double.MinValue.
				if (double.MaxValue != transitions[i].PeakEnd.Value)
					max = Math.Max(max, transitions[i].PeakEnd.Value);
			}
			return max;
		}

		private double PredicateActualPeriod() {
			// The explicit period, or the channel-derived minimum when in automatic mode.
			return 0 == this.PeriodSetting ? this.PredicateMinPeriod() : this.PeriodSetting;
		}
		
		#endregion
		#endregion
		#region.Establishment of PG Controller for Aperture/Hold Times

		/// <summary>
		/// Typical aperture times from 10 µs to 20 ms; the upper end matches the clamp in
		/// SetApertureTimeInRange.
		/// </summary>
		private static IQualifiedDouble[] GetApertureTimes() {
			return new IQualifiedDouble[]{
				new FullScaleQualifiedDouble(10E-6),
				new FullScaleQualifiedDouble(20E-6),
				new FullScaleQualifiedDouble(50E-6),
				new FullScaleQualifiedDouble(100E-6),
				new FullScaleQualifiedDouble(200E-6),
				new FullScaleQualifiedDouble(500E-6),
				new FullScaleQualifiedDouble(1E-3),
				new FullScaleQualifiedDouble(2E-3),
				new FullScaleQualifiedDouble(5E-3),
				new FullScaleQualifiedDouble(10E-3),
				new FullScaleQualifiedDouble(20E-3)
			};
		}

		// Predicates no channel timing.
		private IList<ISmuPulseChannelTiming> PredicateNoChannelTiming(bool enabled) {
			// A new empty list on each call, so callers' loops run zero times.
			return new List<ISmuPulseChannelTiming>();
		}

		#endregion

	}
}
