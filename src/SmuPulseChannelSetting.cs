/*
 * Stores an SMU pulse delay and width in an Mcpnt command and gets the pulse base and the timing
 * limits from a surrogate output setting. Accessors on the interface lock `sync`. Each setter
 * clips to the limits, caps the delay so that delay and width fit within the maximum period, then
 * has the timing conformable re-apply its constraints. When the surrogate raises PulseSet, the
 * values are clipped again; SuspendAdjustment and ResumeAdjustment detach and reattach that
 * handler. Read and Write transfer base, delay and width through named set entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Nls;
using Agilent.B1500.Transport;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest;
using Agilent.B1500;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class SmuPulseChannelSetting: ChannelSetting<Smu>, ISmuPulseChannelSetting, ISmuPulseChannelTiming
	{
		/// <summary>
		/// Uses null-object surrogate and timing, so the channel works stand-alone.
		/// </summary>
		public SmuPulseChannelSetting(ISetupContext context, Smu smu)
			: this(context, smu, new NullSmuPulseOutputSetting(), new NullSmuPulseTimingConformity())
		{ }

		public SmuPulseChannelSetting(ISetupContext context, Smu smu, ISmuPulseOutputSetting surrogate, ISmuPulseTimingConformable timing)
			: base(context, smu)
		{
			mcpnt = new Command<Mcpnt>();
			mcpnt.Buffer.Channel = smu.Channel;
			mcpnt.Buffer.Delay = smu.Traits.PulseTiming.PulseDelay.DefaultValue;
			mcpnt.Buffer.Duration = smu.Traits.PulseTiming.Duration.DefaultValue;
			// The surrogate must not be null, but a null timing is replaced by a null-object
			// conformity.
			this.surrogate = surrogate.ThrowForNull();
			// From here on, every PulseSet from the surrogate re-clips delay and width against its
			// current timing limits.
			this.surrogate.PulseSet += AdjustPulseTiming;
			this.timing = (timing ?? new NullSmuPulseTimingConformity());
			this.timing.ConformToConstraints();
		}

		IQualifiedDouble ISmuPulseChannelSetting.PulseDelay
		{
			get { lock (sync) return GetPulseDelay(); }
			set { lock (sync) SetPulseDelay(value.ThrowForNull()); }
		}

		IQualifiedDouble[] ISmuPulseChannelSetting.PulseDelays
		{
			get { lock (sync) return GetPulseDelays(); }
		}

		IQualifiedDouble ISmuPulseChannelSetting.Duration
		{
			get { lock (sync) return GetDuration(); }
			set { lock (sync) SetDuration(value.ThrowForNull()); }
		}

		IQualifiedDouble[] ISmuPulseChannelSetting.Durations
		{
			get { lock (sync) return GetDurations(); }
		}

		IQualifiedDouble ISmuPulseChannelSetting.PulseBase
		{
			get { lock (sync) return surrogate.PulseBase; }
			set { lock (sync) surrogate.PulseBase = value; }
		}

		IQualifiedDouble[] ISmuPulseChannelSetting.PulseBases
		{
			get { lock (sync) return surrogate.PulseBases; }
		}

		IQualifiedDouble ISmuPulseChannelTiming.PeakStart
		{
			get { return TimingTraits.QualifyPulseDelay(GetPulseDelay().Value); }
		}

		IQualifiedDouble ISmuPulseChannelTiming.PeakEnd
		{
			// The delay plus the width, for example 1e-4 + 5e-4 = 6e-4, qualified with the
			// pulse-delay rules.
			get { return TimingTraits.QualifyPulseDelay(GetPulseDelay().Value + GetDuration().Value); }
		}

		IQualifiedDouble ISmuPulseChannelTiming.MinPeriod
		{
			get { return TimingTraits.GetMinPeriod(GetPulseDelay().Value, GetDuration().Value); }
		}

		/// <summary>
		/// Calls must pair with ResumeAdjustment; a Resume without a Suspend subscribes a second
		/// time, and AdjustPulseTiming then runs twice for each event.
		/// </summary>
		public void SuspendAdjustment()
		{
			surrogate.PulseSet -= AdjustPulseTiming;
		}

		public void ResumeAdjustment()
		{
			surrogate.PulseSet += AdjustPulseTiming;
		}

		/// <summary>
		/// A missing set entry leaves every value as it was. The delay is set before the width, so
		/// it is capped against the old width first and again against the new one inside
		/// SetDuration.
		/// </summary>
		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PulseChannelEntry> xfer)
		{
			ISetReader set = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref set);

			if (set == null)
				return;

			IElementReader<IQualifiedDouble> baseReader = null;
			set.Get(xfer.Entry.PulseBase.ToString(), ref baseReader);
			surrogate.PulseBase = baseReader.Read(new QualifiedDoubleValueParser());
			IElementReader<IQualifiedDouble> delayReader = null;
			set.Get(xfer.Entry.PulseDelay.ToString(), ref delayReader);
			SetPulseDelay(delayReader.Read(new QualifiedDoubleValueParser()));
			IElementReader<IQualifiedDouble> widthReader = null;
			set.Get(xfer.Entry.PulseWidth.ToString(), ref widthReader);
			SetDuration(widthReader.Read(new QualifiedDoubleValueParser()));
		}

		/// <summary>
		/// Writes the stored base and the qualified delay and width, in the same entry names that
		/// Read uses.
		/// </summary>
		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PulseChannelEntry> xfer)
		{
			ISetWriter set = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref set);

			IElementWriter<IQualifiedDouble> baseWriter = null;
			set.Get(xfer.Entry.PulseBase.ToString(), ref baseWriter);
			baseWriter.Write(new QualifiedDoubleValueTextizer(), surrogate.PulseBase);
			IElementWriter<IQualifiedDouble> delayWriter = null;
			set.Get(xfer.Entry.PulseDelay.ToString(), ref delayWriter);
			delayWriter.Write(new QualifiedDoubleValueTextizer(), GetPulseDelay());
			IElementWriter<IQualifiedDouble> widthWriter = null;
			set.Get(xfer.Entry.PulseWidth.ToString(), ref widthWriter);
			widthWriter.Write(new QualifiedDoubleValueTextizer(), GetDuration());
		}

		protected SmuPulseTimingTraits TimingTraits
		{
			get { return surrogate.Timing; }
		}

		protected override void CollectSetting(List<ICommandCache> commands)
		{
			commands.Add(mcpnt);
		}

		/// <summary>
		/// Re-clips for the new unit's timing limits, but unlike the setters it does not call
		/// ConformToConstraints.
		/// </summary>
		protected override void ConformToUnit(Smu unit)
		{
			mcpnt.Buffer.Channel = unit.Channel;
			SetPulseDelayInRange(PulseDelaySetting);
			SetDurationInRange(DurationSetting);
			ConformPulseDelayToDuration();
		}

		private double PulseDelaySetting
		{
			get { return mcpnt.Buffer.Delay; }
			set { mcpnt.Buffer.Delay = value; }
		}

		private double DurationSetting
		{
			get { return mcpnt.Buffer.Duration; }
			set { mcpnt.Buffer.Duration = value; }
		}

		private IQualifiedDouble GetPulseDelay()
		{
			return TimingTraits.QualifyPulseDelay(PulseDelaySetting);
		}

		private void SetPulseDelay(IQualifiedDouble value)
		{
			SetPulseDelayInRange(value.Value);
			ConformPulseDelayToDuration();
			timing.ConformToConstraints();
		}

		private IQualifiedDouble[] GetPulseDelays()
		{
			return TimingTraits.PulseDelay.TypicalValues.ToArray();
		}

		private void SetPulseDelayInRange(double value)
		{
			var delay = TimingTraits.PulseDelay;
			PulseDelaySetting = InstrumentalSetting.Clip(value, delay.MinValue, delay.MaxValue);
		}

		/// <summary>
		/// Caps the delay at the largest delay the timing allows for the current width within the
		/// maximum period. A negative cap becomes 0, so the delay never goes below zero here.
		/// </summary>
		private void ConformPulseDelayToDuration()
		{
			var delayMax = TimingTraits.GetMaxPulseDelay(DurationSetting, TimingTraits.Period.MaxValue).Value;
			if (PulseDelaySetting > delayMax)
				PulseDelaySetting = delayMax < 0 ? 0 : delayMax;
		}

		private IQualifiedDouble GetDuration()
		{
			return TimingTraits.QualifyDuration(DurationSetting);
		}

		private void SetDuration(IQualifiedDouble value)
		{
			SetDurationInRange(value.Value);
			ConformPulseDelayToDuration();
			timing.ConformToConstraints();
		}

		private IQualifiedDouble[] GetDurations()
		{
			return TimingTraits.Duration.TypicalValues.ToArray();
		}

		private void SetDurationInRange(double value)
		{
			var duration = TimingTraits.Duration;
			DurationSetting = InstrumentalSetting.Clip(value, duration.MinValue, duration.MaxValue);
		}

		/// <summary>
		/// Runs the ConformToUnit sequence and then ConformToConstraints, because limits supplied
		/// by the surrogate may have changed.
		/// </summary>
		private void AdjustPulseTiming(object sender, EventArgs args)
		{
			SetPulseDelayInRange(PulseDelaySetting);
			SetDurationInRange(DurationSetting);
			ConformPulseDelayToDuration();
			timing.ConformToConstraints();
		}

		/// <summary>
		/// Holds delay and width; CollectSetting sends this one command.
		/// </summary>
		private Command<Mcpnt> mcpnt;
		private ISmuPulseOutputSetting surrogate;
		private ISmuPulseTimingConformable timing;
	}
}
