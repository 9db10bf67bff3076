/*
 * Stores a staircase voltage-sweep setting for one SMU as a single Wnx command and keeps its
 * start, stop, current compliance and power compliance inside the unit's limits. Each setter clips
 * its own value, then adjusts the values tied to it: polarity, and, when power compliance is zero,
 * the limit that voltage and current compliance place on each other. CollectSetting sends either
 * `wnx` itself, a gain-scaled copy, or the `interlaced` command narrowed by
 * PredicateInterlacedRange, chosen by the current interlacing and duplex indexes. `wnx` holds the
 * setting; `interlaced` is derived from it and rebuilt when their buffers differ.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Analysis;
using Agilent.B1500.Analysis.Methods.ServiceInterface;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Nls;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest;
using Agilent.B1500;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class SmuPrimaryVStaircaseSweepChannelSetting: SmuPrimaryVSweepChannelSetting
	{
		public SmuPrimaryVStaircaseSweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
			: base(context, smu, stepping)
		{
			// Starts from the defaults with automatic voltage ranging, so the channel gives a
			// valid staircase command before any setter runs.
			wnx = new Command<Wnx>();
			wnx.Buffer.Channel = smu.Channel;
			wnx.Buffer.OutputMode = Wnx.OutputModes.Staircase;
			wnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
			wnx.Buffer.Start = Default.Start;
			wnx.Buffer.Stop = Default.Stop;
			wnx.Buffer.Compliance = Default.Compliance;
			wnx.Buffer.PowerCompliance = Default.PowerCompliance;
			// `interlaced` begins as a copy of `wnx`, so a first BufferEquals comparison finds
			// them equal.
			interlaced = new Command<Wnx>(wnx);
		}

		public SmuPrimaryVStaircaseSweepChannelSetting(SmuPrimaryVSweepChannelSetting x)
			: base(x.ThrowForNull())
		{
			// Same defaults as the other constructor, with the channel taken from the unit of `x`;
			// they are all set before Adopt runs.
			wnx = new Command<Wnx>();
			wnx.Buffer.Channel = GetUnit(x).Channel;
			wnx.Buffer.OutputMode = Wnx.OutputModes.Staircase;
			wnx.Buffer.RangingCode = SmuVsRanging.VsAuto.Code;
			wnx.Buffer.Start = Default.Start;
			wnx.Buffer.Stop = Default.Stop;
			wnx.Buffer.Compliance = Default.Compliance;
			wnx.Buffer.PowerCompliance = Default.PowerCompliance;
			interlaced = new Command<Wnx>(wnx);
			Adopt(this, x);
		}

		protected override void CollectSetting(List<ICommandCache> commands)
		{
			base.CollectSetting(commands);

			var sweepSetting = stepping.PredicateSweepSetting();
			var interlacing = sweepSetting.Interlacing;
			var duplex = sweepSetting.Duplex;
			var gain = sweepSetting.Gain;

			// One pass in all (for example 1 interlacing × 1 duplex) or a failed stillness test
			// (`wnx` not cached and on the first duplex leg) sends plain `wnx`. `interlaced` is
			// resynced so later passes start from the current values.
			if (interlacing.Count * duplex.Count == 1 || !TestDuplexStillness(wnx, duplex))
			{
				if (!wnx.BufferEquals(interlaced))
					interlaced = new Command<Wnx>(wnx.ClearCache());
				commands.Add(wnx);
				return;
			}

			// First interlacing pass: with duplex, a fresh gain-scaled copy is sent; without it,
			// the existing `interlaced` is reused when it still matches `wnx`. Whichever command
			// is sent is stored back in `interlaced`.
			if (interlacing.Index == 0)
			{
				commands.Add(interlaced = duplex.Count != 1
					? Magnify(wnx, gain)
					: !interlaced.BufferEquals(wnx) ? new Command<Wnx>(wnx) : interlaced);
			}
			else
			{
				// Later passes scale by gain (gain 2 turns start 1, stop 5 into 2, 10), narrow
				// through PredicateInterlacedRange, then round each end to its voltage range's
				// resolution. `interlaced` is edited in place.
				var start = gain * wnx.Buffer.Start;
				var stop = gain * wnx.Buffer.Stop;

				PredicateInterlacedRange(ref start, ref stop);

				interlaced.Buffer.Start = InstrumentalSetting.Qualify(start, PredicateVsRange(start).Resolution).Value;
				interlaced.Buffer.Stop = InstrumentalSetting.Qualify(stop, PredicateVsRange(stop).Resolution).Value;
				commands.Add(interlaced);
			}
		}

		/// <summary>
		/// Gives the same start/stop that CollectSetting would send on this pass without building
		/// or changing any command; on the first interlacing pass the values are only scaled by
		/// gain.
		/// </summary>
		protected override void PredicateInterlacedSweepRange(out double start, out double stop)
		{
			var sweepSetting = stepping.PredicateSweepSetting();
			double gain = sweepSetting.Gain;

			start = gain * wnx.Buffer.Start;
			stop = gain * wnx.Buffer.Stop;

			if (sweepSetting.Interlacing.Index > 0)
			{
				PredicateInterlacedRange(ref start, ref stop);
				start = InstrumentalSetting.Qualify(start, PredicateVsRange(start).Resolution).Value;
				stop = InstrumentalSetting.Qualify(stop, PredicateVsRange(stop).Resolution).Value;
			}
		}

		protected override bool TestSettingStillness()
		{
			return TestDuplexStillness(wnx, stepping.PredicateSweepSetting().Duplex);
		}

		/// <summary>
		/// Power compliance is clipped first because PredicateVsRange and every Conform step branch
		/// on whether it is zero. Compliance and both ends follow, then polarity, and last the
		/// compliance is reduced to what the final start and stop allow.
		/// </summary>
		protected override void ConformToUnit(Smu unit)
		{
			base.ConformToUnit(unit);
			wnx.Buffer.Channel = unit.Channel;
			SetPowerComplianceInRange(PowerComplianceSetting);
			SetComplianceInRange(ComplianceSetting);
			SetStartInRange(StartSetting);
			SetStopInRange(StopSetting);
			ArrangeSweepPolarity();
			ConformComplianceToStart();
			ConformComplianceToStop();
		}

		protected override int GetOutputOrder()
		{
			return wnx.Buffer.OutputNumber;
		}

		protected override void SetOutputOrder(int value)
		{
			wnx.Buffer.OutputNumber = value;
		}

		protected override IDescriptor GetSweepRange()
		{
			return SmuVsRanging.VsAuto;
		}

		/// <summary>
		/// The range is fixed to automatic, as GetSweepRange shows, so a value passed in here is
		/// ignored.
		/// </summary>
		protected override void SetSweepRange(IDescriptor value)
		{ }

		protected override IDescriptorSet GetSweepRanges()
		{
			return InstrumentalSetting.CreateDescriptorSet(SmuVsRanging.VsAuto.Name);
		}

		protected override IQualifiedDouble GetStart()
		{
			return InstrumentalSetting.Qualify(StartSetting, PredicateVsRange(StartSetting).Resolution);
		}

		protected override void SetStart(IQualifiedDouble value)
		{
			SetStartInRange(value.Value);
			ArrangeSweepPolarity();
			ConformComplianceToStart();
		}

		protected override IQualifiedDouble[] GetStarts()
		{
			return Traits.GetTypicalVSources();
		}

		protected override IQualifiedDouble GetStop()
		{
			return InstrumentalSetting.Qualify(StopSetting, PredicateVsRange(StopSetting).Resolution);
		}

		protected override void SetStop(IQualifiedDouble value)
		{
			SetStopInRange(value.Value);
			ArrangeSweepPolarity();
			ConformComplianceToStop();
		}

		protected override IQualifiedDouble[] GetStops()
		{
			return Traits.GetTypicalVSources();
		}

		protected override IQualifiedDouble CreateAutoRangingStep()
		{
			return Traits.CreateAutoRangingVsValue(0);
		}

		/// <summary>
		/// Returns `count` resolution steps of the range chosen for 0 V; if that resolution were
		/// 0.001, count 5 gives 0.005.
		/// </summary>
		protected override IQualifiedDouble CreateSource(int count)
		{
			double resolution = PredicateVsRange(0).Resolution;
			return InstrumentalSetting.Qualify(resolution * count, resolution);
		}

		protected override IDescriptor GetComplianceRange()
		{
			return SmuImRanging.ImAuto;
		}

		/// <summary>
		/// Compliance always uses automatic current ranging, so the value is ignored.
		/// </summary>
		protected override void SetComplianceRange(IDescriptor value)
		{ }

		protected override IDescriptorSet GetComplianceRanges()
		{
			return InstrumentalSetting.CreateDescriptorSet(SmuImRanging.ImAuto.Name);
		}

		protected override IQualifiedDouble GetCompliance()
		{
			return Traits.CreateAutoRangingIsValue(ComplianceSetting);
		}

		/// <summary>
		/// A new compliance can lower both ends, since with zero power compliance each end is
		/// clipped to the voltage the unit allows at that current.
		/// </summary>
		protected override void SetCompliance(IQualifiedDouble value)
		{
			SetComplianceInRange(value.Value);
			ConformStartToCompliance();
			ConformStopToCompliance();
		}

		protected override IQualifiedDouble[] GetCompliances()
		{
			return Traits.GetTypicalICompliances();
		}

		protected override IQualifiedDouble GetPowerCompliance()
		{
			return SetupIntrinsic.CreatePwrCmp(Unit, PowerComplianceSetting);
		}

		protected override void SetPowerCompliance(IQualifiedDouble value)
		{
			SetPowerComplianceInRange(value.Value);
			ConformComplianceToStart();
			ConformComplianceToStop();
		}

		protected override IQualifiedDouble[] GetPowerCompliances()
		{
			return Traits.GetTypicalPowerCompliances();
		}

		protected override double GetStartSetting()
		{
			return StartSetting;
		}

		protected override double GetStopSetting()
		{
			return StopSetting;
		}

		protected override double GetComplianceSetting()
		{
			return ComplianceSetting;
		}

		/// <summary>
		/// With zero power compliance, the predicate depends on both sweep ends; otherwise a spot
		/// predicate for auto ranging is used.
		/// </summary>
		protected override ISmuVsRangePredicate CreateRangePredicate()
		{
			return PowerComplianceSetting == 0
				? new SmuVSweepRangePredicate(Traits, SmuVsRanging.VsAuto, StartSetting, StopSetting)
				: new SmuVSpotRangePredicate(Traits, SmuVsRanging.VsAuto);
		}

		private double StartSetting
		{
			get { return wnx.Buffer.Start; }
			set { wnx.Buffer.Start = value; }
		}

		private double StopSetting
		{
			get { return wnx.Buffer.Stop; }
			set { wnx.Buffer.Stop = value; }
		}

		private double ComplianceSetting
		{
			get { return wnx.Buffer.Compliance; }
			set { wnx.Buffer.Compliance = value; }
		}

		private double PowerComplianceSetting
		{
			get { return wnx.Buffer.PowerCompliance; }
			set { wnx.Buffer.PowerCompliance = value; }
		}

		/// <summary>
		/// With power compliance set, the range is chosen for the value itself. With it zero, the
		/// range is chosen for the larger magnitude of start and stop (start −2, stop 5 picks the
		/// range for 5), so both ends share one resolution. Any exception falls back to the range
		/// for the maximum voltage at zero current.
		/// </summary>
		private SmuVsRange PredicateVsRange(double value)
		{
			try
			{
				return PowerComplianceSetting != 0
					? Traits.GetVsRange(SmuVsRanging.VsAuto, value)
					: Traits.GetVsRange(SmuVsRanging.VsAuto, Math.Max(Math.Abs(StartSetting), Math.Abs(StopSetting)));
			}
			catch
			{
				return Traits.GetVsRange(SmuVsRanging.VsAuto, Traits.GetMaxVsFor(0));
			}
		}

		/// <summary>
		/// Clips to ± the maximum voltage at zero current, then rounds to the resolution of the
		/// range that the clipped value selects.
		/// </summary>
		private void SetStartInRange(double value)
		{
			StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVsFor(0));
			StartSetting = InstrumentalSetting.Qualify(StartSetting, PredicateVsRange(StartSetting).Resolution).Value;
		}

		/// <summary>
		/// With zero power compliance, compliance is cut to the largest current the unit allows at
		/// the start voltage.
		/// </summary>
		private void ConformComplianceToStart()
		{
			if (PowerComplianceSetting == 0)
				ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxIsFor(StartSetting));
		}

		private void SetStopInRange(double value)
		{
			StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVsFor(0));
			StopSetting = InstrumentalSetting.Qualify(StopSetting, PredicateVsRange(StopSetting).Resolution).Value;
		}

		private void ConformComplianceToStop()
		{
			if (PowerComplianceSetting == 0)
				ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxIsFor(StopSetting));
		}

		private void SetComplianceInRange(double value)
		{
			ComplianceSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIsFor(0));
		}

		private void ConformStartToCompliance()
		{
			if (PowerComplianceSetting == 0)
				StartSetting = InstrumentalSetting.AbsClip(StartSetting, Traits.GetMaxVsFor(ComplianceSetting));
		}

		private void ConformStopToCompliance()
		{
			if (PowerComplianceSetting == 0)
				StopSetting = InstrumentalSetting.AbsClip(StopSetting, Traits.GetMaxVsFor(ComplianceSetting));
		}

		/// <summary>
		/// Kept as a magnitude between 0 and MaxPower, and forced to 0 when power compliance is not
		/// applicable; zero enables the coupled clipping above.
		/// </summary>
		private void SetPowerComplianceInRange(double value)
		{
			PowerComplianceSetting = InstrumentalSetting.Clip(
				Math.Abs(value),
				0,
				Traits.PowerComplianceApplicable ? Traits.MaxPower : 0
			);
		}

		/// <summary>
		/// Only a sweep that crosses zero and whose larger end exceeds MaxBipolarPulsedVs is
		/// changed: the end with the smaller magnitude becomes 0. With start −1 and stop 10 and the
		/// limit below 10, start becomes 0. With equal magnitudes, stop is zeroed.
		/// </summary>
		private void ArrangeSweepPolarity()
		{
			if (StartSetting * StopSetting >= 0)
				return;

			var max = InstrumentalSetting.AbsMax(StartSetting, StopSetting);

			if (Math.Abs(max) <= Traits.MaxBipolarPulsedVs)
				return;

			if (Math.Abs(StartSetting) < Math.Abs(StopSetting))
				StartSetting = 0;
			else
				StopSetting = 0;
		}

		/// <summary>
		/// True when `wnx` is already cached or the sweep is past the first duplex leg.
		/// </summary>
		private static bool TestDuplexStillness(Command<Wnx> wnx, IIndexer duplex)
		{
			return wnx.Cached || duplex.Index != 0;
		}

		/// <summary>
		/// Works on a copy so that `wnx` keeps the unscaled values.
		/// </summary>
		private static Command<Wnx> Magnify(Command<Wnx> wnx, double gain)
		{
			var result = new Command<Wnx>(wnx);
			result.Buffer.Start *= gain;
			result.Buffer.Stop *= gain;
			return result;
		}

		/// <summary>
		/// Holds the channel setting; every property getter and setter of this class reads or
		/// writes its buffer.
		/// </summary>
		private Command<Wnx> wnx;
		/// <summary>
		/// Command sent on interlaced passes; its buffer may hold scaled or narrowed values that
		/// differ from `wnx`.
		/// </summary>
		private Command<Wnx> interlaced;
	}
}
