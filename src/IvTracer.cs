/*
 * Holds an I/V tracer's channel configuration and runs its traces on the instrument. Adding,
 * removing or changing a channel rebuilds that channel's setting from its function and mode. A
 * channel given the primary or secondary function turns any other channel of that function
 * constant, and then the sweep settings and the scope's data names are refreshed. A trace sets
 * everything up under the sync lock, then loops over circulations, secondary steps, duplex passes
 * and interlaced passes. Each pass sends changed commands, triggers, reads binary rows, fills
 * generated and computed columns and arranges them into a trace. ReadSetting and WriteSetting move
 * the whole configuration through a set tree, and on read the channels come first so that later
 * entries find their channels.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using Agilent.B1500.DataModels;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
	using Agilent.B1500.Instrumentation.Models.Spa.Functions;
	using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using Agilent.B1500.Transport;
	using Entry = IvTracerSettingXferEntry;

	/// <summary>
	/// The I/V tracer: SMU channels configured as constant, primary (swept in each step) or
	/// secondary (stepped) sources, the staircase or pulse measurement common, the display scope,
	/// the stop condition and the computed columns. A trace runs the primary sweep once a
	/// secondary step, duplex pass and interlaced pass, and records one trace a step and pass.
	/// </summary>
	public class IvTracer : Tracer, IIvTracer<double, double>, ISmuChannelAssignmentSurrogate, ISmuSweepModeSurrogate
	{
		/// <summary>
		/// Timeout handed to the binary reader for each pass's rows.
		/// </summary>
		private const int ReadTimeout = 10000;

		/// <summary>
		/// Either stepCommon or pulseCommon is used for a trace. PrepareCommon chooses pulseCommon
		/// whenever any channel is pulsed.
		/// </summary>
		private readonly SmuStepCommonSetting stepCommon;
		private readonly SmuPulseCommonSetting pulseCommon;
		private readonly SmuPrimarySweepSetting primary;
		private readonly SmuSecondarySweepSetting secondary;
		private readonly ScopeSetting<double, double> scope;
		private readonly StopCondition<double, double> stopCondition;
		private readonly ArithmeticOperationSetting arithmetics;
		private readonly List<SmuChannelSetting> channels;
		/// <summary>
		/// Holds one pulse setting per pulsed assignment. Build drops and recreates the entry each
		/// time a channel setting is built, and Remove deletes it.
		/// </summary>
		private readonly Dictionary<SmuChannelAssignment, SmuPulseChannelSetting> pulses;
		/// <summary>
		/// recorder, tracker and exposure are replaced together by SwitchTracking.
		/// </summary>
		private TraceRecorder recorder;
		private TraceTracker tracker;
		private TraceExposure exposure;
		/// <summary>
		/// Replaced by a new retrieval setting on every pass in Measure. Arrange and Trace read the
		/// step index and alignment of the latest pass from it.
		/// </summary>
		private RetrievalSetting retrieval;
		/// <summary>
		/// Opaque bytes that are only carried through ReadSetting and WriteSetting by
		/// DirectSamplingXferring.
		/// </summary>
		private byte[] samplingTraits;

		/// <summary>
		/// A new tracer sweeps SMU1 as a voltage source and shows its current against its voltage.
		/// </summary>
		public IvTracer(ISetupContext context) : base(context)
		{
			this.stepCommon = new SmuStepCommonSetting(context);
			this.pulseCommon = new SmuPulseCommonSetting(context);
			this.primary = new SmuPrimarySweepSetting(context, SmuChannelSetting.Null);
			// With this tracer as the surrogate, a sweep mode change on the primary comes back to
			// ActForSweepModeChange.
			this.primary.Surrogate = this;
			this.secondary = new SmuSecondarySweepSetting(SmuChannelSetting.Null);
			// The scope asks PredicateScopeRange for axis ranges, so the predicted ranges follow
			// the current channel settings.
			this.scope = new ScopeSetting<double, double>(context, new RangePredicate<Sample<IDescriptor, IDescriptor>, double, double>(this.PredicateScopeRange));
			this.stopCondition = new StopCondition<double, double>(context);
			this.arithmetics = new ArithmeticOperationSetting(context);
			// Enabling or renaming a computed column changes the data names the scope can offer.
			this.arithmetics.IdChanged += delegate { this.AssignScopeData(); };
			this.channels = new List<SmuChannelSetting>();
			this.pulses = new Dictionary<SmuChannelAssignment, SmuPulseChannelSetting>();
			// pulses must already exist here, because pulseCommon calls back PredicatePulseTiming,
			// which reads pulses.
			this.pulseCommon.Associate(this.PredicatePulseTiming);
			// Sets recorder, tracker and exposure. A trace records through them, so this must run
			// before any trace.
			this.SwitchTracking(new TraceTracking());
			this.retrieval = new RetrievalSetting(0);
			this.samplingTraits = new byte[0];
			this.AcquireAllData = true;
			// The default channel uses the first SMU in the configuration map.
			SmuDescriptor unit = context.Configuration.Map.GetSmuDescriptors()[0];
			this.Add(new SmuChannelAssignment(unit, "V1", "I1", SmuOutputMode.V, SmuOutputFunction.Primary));
			// This runs after Add, because Add has already refreshed the scope's data names, which
			// include V1 and I1.
			this.scope.Assign(new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("I1")));
		}

		/// <summary>
		/// The options are not read, so this builds the same default tracer as the other
		/// constructor.
		/// </summary>
		public IvTracer(ISetupContext context, ITracerTestOptions options) : this(context)
		{
		}

		/// <summary>
		/// True to return every channel's data and computed column beside X and Y.
		/// </summary>
		public bool AcquireAllData { get; set; }

		public SmuPrimarySweepSetting PrimarySweep { get { return this.primary; } }

		public SmuSecondarySweepSetting SecondarySweep { get { return this.secondary; } }

		public ISmuStepCommonSetting StepCommon { get { return this.stepCommon; } }

		public ISmuPulseCommonSetting PulseCommon { get { return this.pulseCommon; } }

		/// <summary>
		/// The channels, each an assignment and the setting of its function and mode: an
		/// ISmuBiasChannelSetting, ISmuPrimarySweepChannelSetting or ISmuSecondarySweepChannelSetting.
		/// </summary>
		public IList<SmuChannelSetting> Channels { get { return this.channels.AsReadOnly(); } }

		/// <summary>
		/// The pulse of a pulsed channel, or null.
		/// </summary>
		public ISmuPulseChannelSetting GetPulse(SmuChannelAssignment assignment)
		{
			SmuPulseChannelSetting pulse;
			return this.pulses.TryGetValue(assignment, out pulse) ? pulse : null;
		}

		/// <summary>
		/// Adds a channel; a new primary or secondary channel turns the one before it constant.
		/// </summary>
		public SmuChannelSetting Add(SmuChannelAssignment assignment)
		{
			// Channel edits take the sync lock that Trace and Measure hold while setting up, so an
			// edit cannot interleave with a pass's configuration.
			lock (this.sync)
			{
				this.channels.Add(this.Build(assignment));
				// The surrogate is set before ConformFunctions, so any later swap on this
				// assignment reaches this tracer's ActFor methods.
				assignment.Surrogate = this;
				// The new channel keeps its function, and any earlier channel with the same
				// primary or secondary function becomes constant.
				this.ConformFunctions(assignment);
				this.AssignScopeData();
				// The last entry is the channel built above. ConformFunctions may replace other
				// entries, but it never moves this one.
				return this.channels[this.channels.Count - 1];
			}
		}

		public void Remove(SmuChannelAssignment assignment)
		{
			lock (this.sync)
			{
				int index = this.IndexOf(assignment);
				// An assignment that is not configured is ignored.
				if (index < 0) return;
				this.channels.RemoveAt(index);
				this.pulses.Remove(assignment);
				assignment.Surrogate = null;
				// With no kept assignment, no channel is demoted and the sweep settings are only
				// re-pointed.
				this.ConformFunctions(null);
				this.AssignScopeData();
			}
		}

		protected override IArithmeticOperationSetting Arithmetics { get { return this.arithmetics; } }

		protected override IScopeSetting<double, double> ScopeSetting { get { return this.scope; } }

		protected override IStopCondition<double, double> StopCondition { get { return this.stopCondition; } }

		protected override TraceRecorder Recorder { get { return this.recorder; } }

		protected override TraceTracker Tracker { get { return this.tracker; } }

		protected override TraceExposure Exposure { get { return this.exposure; } }

		protected override IRetrievalSetting RetrievalSetting { get { return this.retrieval; } }

		#region Channel configuration

		void ISmuChannelAssignmentSurrogate.ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released)
		{
			// Resyncs the channel to its new unit. A pulsed channel's pulse is also reassigned to
			// the SMU mapped for that unit.
			SmuChannelSetting channel = this.channels[this.IndexOf(assigned)];
			channel.SyncUnitAssignment();
			SmuPulseChannelSetting pulse;
			if (this.pulses.TryGetValue(assigned, out pulse)) pulse.Assign(this.context.Configuration.Map[assigned.Unit]);
		}

		void ISmuChannelAssignmentSurrogate.ActForVNameSwap(SmuChannelAssignment assigned, string released) { this.AssignScopeData(); }

		void ISmuChannelAssignmentSurrogate.ActForINameSwap(SmuChannelAssignment assigned, string released) { this.AssignScopeData(); }

		/// <summary>
		/// A new mode needs a setting of a different type, so the channel is rebuilt.
		/// </summary>
		void ISmuChannelAssignmentSurrogate.ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released) { this.Rebuild(assigned); }

		void ISmuChannelAssignmentSurrogate.ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released)
		{
			// The rebuild comes first, so that ConformFunctions can demote the other channels
			// against the new function and point the sweep settings at the new channel object.
			this.Rebuild(assigned);
			this.ConformFunctions(assigned);
		}

		void ISmuSweepModeSurrogate.ActForSweepModeChange()
		{
			// Only a configured primary channel is told to conform. With the Null channel nothing
			// happens.
			SmuPrimarySweepChannelSetting channel = this.primary.Channel.IsNull ? null : (SmuPrimarySweepChannelSetting)((SmuChannelSetting)this.primary.Channel).Setting;
			if (channel != null) channel.ConformToSweepMode();
		}

		private int IndexOf(SmuChannelAssignment assignment)
		{
			return this.channels.FindIndex(x => x.Assignment == assignment);
		}

		/// <summary>
		/// The old setting is passed to Build, so a compatible new setting inherits its values.
		/// </summary>
		private void Rebuild(SmuChannelAssignment assigned)
		{
			int index = this.IndexOf(assigned);
			this.channels[index] = this.Build(assigned, this.channels[index].Setting);
			// The sweep settings still hold the replaced channel object, so they are re-pointed
			// here.
			this.ConformFunctions(null);
		}

		/// <summary>
		/// One channel is primary and one secondary at most: the one just given keeps its function.
		/// Then the sweep settings are pointed at their channels.
		/// </summary>
		private void ConformFunctions(SmuChannelAssignment kept)
		{
			// Loops over a copy, so the list can change while the functions are being set.
			foreach (SmuChannelSetting channel in this.channels.ToArray())
			{
				SmuChannelAssignment a = channel.Assignment;
				// For example, with SMU1 primary, adding SMU2 as primary turns SMU1 constant.
				// Constant channels are never touched, and a null kept demotes nothing.
				if (kept != null && a != kept && a.Function != SmuOutputFunction.Constant && a.Function == kept.Function) a.Function = SmuOutputFunction.Constant;
			}
			// Find takes the first match. When no channel has the function, the Null channel is
			// used instead.
			SmuChannelSetting primaryChannel = this.channels.Find(x => x.OutputFunction == SmuOutputFunction.Primary);
			SmuChannelSetting secondaryChannel = this.channels.Find(x => x.OutputFunction == SmuOutputFunction.Secondary);
			this.primary.Channel = primaryChannel ?? SmuChannelSetting.Null;
			this.secondary.Channel = secondaryChannel ?? SmuChannelSetting.Null;
		}

		/// <summary>
		/// The setting of the assignment's function and mode; a setting of the same function and
		/// force kind hands on its values.
		/// </summary>
		private SmuChannelSetting Build(SmuChannelAssignment a, ChannelSetting<Smu> previous = null)
		{
			// Looks up the SMU that the configuration maps to the assignment's unit.
			Smu smu = this.context.Configuration.Map[a.Unit];
			ChannelSetting<Smu> setting;
			switch (a.Function)
			{
				case SmuOutputFunction.Primary:
					switch (a.Mode)
					{
						// The V staircase and V pulse primary settings both pass the
						// SmuPrimaryVSweepChannelSetting check, so switching between V and VPulse
						// keeps the values. A previous setting of any other type starts fresh with
						// defaults.
						case SmuOutputMode.V: setting = previous is SmuPrimaryVSweepChannelSetting ? new SmuPrimaryVStaircaseSweepChannelSetting((SmuPrimaryVSweepChannelSetting)previous) : new SmuPrimaryVStaircaseSweepChannelSetting(this.context, smu, this.primary); break;
						case SmuOutputMode.VPulse: setting = previous is SmuPrimaryVSweepChannelSetting ? new SmuPrimaryVPulseSweepChannelSetting((SmuPrimaryVSweepChannelSetting)previous) : new SmuPrimaryVPulseSweepChannelSetting(this.context, smu, this.primary); break;
						// An IPulse primary always starts fresh, because no previous setting is
						// carried into it.
						case SmuOutputMode.IPulse: setting = new SmuPrimaryIPulseSweepChannelSetting(this.context, smu, this.primary); break;
						// A primary channel in any other mode, such as I, is refused before the
						// pulse map is touched.
						default: throw new NotSupportedException("A primary sweep forces V, VPulse or IPulse.");
					}
					break;
				case SmuOutputFunction.Secondary:
					switch (a.Mode)
					{
						// A previous primary setting fails the secondary checks, so moving a
						// channel from primary to secondary starts fresh.
						case SmuOutputMode.V: setting = previous is SmuSecondaryVSweepChannelSetting ? new SmuSecondaryVStaircaseSweepChannelSetting((SmuSecondaryVSweepChannelSetting)previous) : new SmuSecondaryVStaircaseSweepChannelSetting(this.context, smu, this.secondary); break;
						case SmuOutputMode.VPulse: setting = previous is SmuSecondaryVSweepChannelSetting ? new SmuSecondaryVPulseSweepChannelSetting((SmuSecondaryVSweepChannelSetting)previous) : new SmuSecondaryVPulseSweepChannelSetting(this.context, smu, this.secondary); break;
						default: throw new NotSupportedException("A secondary sweep forces V or VPulse.");
					}
					break;
				default:
					switch (a.Mode)
					{
						case SmuOutputMode.V: setting = previous is SmuVBiasChannelSetting ? new SmuVStepBiasChannelSetting((SmuVBiasChannelSetting)previous) : new SmuVStepBiasChannelSetting(this.context, smu); break;
						case SmuOutputMode.VPulse: setting = previous is SmuVBiasChannelSetting ? new SmuVPulseBiasChannelSetting((SmuVBiasChannelSetting)previous) : new SmuVPulseBiasChannelSetting(this.context, smu); break;
						case SmuOutputMode.I: setting = previous is SmuIBiasChannelSetting ? new SmuIStepBiasChannelSetting((SmuIBiasChannelSetting)previous) : new SmuIStepBiasChannelSetting(this.context, smu); break;
						default: setting = previous is SmuIBiasChannelSetting ? new SmuIPulseBiasChannelSetting((SmuIBiasChannelSetting)previous) : new SmuIPulseBiasChannelSetting(this.context, smu); break;
					}
					break;
			}
			// The stale pulse is dropped first. A pulsed assignment then gets a new pulse bound to
			// this setting and to pulseCommon.
			this.pulses.Remove(a);
			if (a.Pulsed) this.pulses[a] = new SmuPulseChannelSetting(this.context, smu, (ISmuPulseOutputSetting)setting, this.pulseCommon);
			// A negative order leaves the setting's own output order. This relies on every setting
			// built above being a data selector.
			if (a.Options.Order >= 0) ((ISmuDataSelector)setting).OutputOrder = a.Options.Order;
			return new SmuChannelSetting(this.context, a, setting);
		}

		private IList<ISmuPulseChannelTiming> PredicatePulseTiming(bool enabled)
		{
			// Returns a fresh list on every call, so pulseCommon sees the pulses of channels added
			// after Associate.
			return new List<ISmuPulseChannelTiming>(this.pulses.Values);
		}

		/// <summary>
		/// The scope offers every channel's voltage and current and the enabled computed columns.
		/// </summary>
		private void AssignScopeData()
		{
			List<string> names = new List<string>();
			foreach (SmuChannelSetting channel in this.channels) { names.Add(channel.Assignment.VName); names.Add(channel.Assignment.IName); }
			for (int i = 0; i < this.arithmetics.Count; i++) if (this.arithmetics[i].Enabled) names.Add(this.arithmetics[i].ID);
			IDescriptorSet data = InstrumentalSetting.CreateDescriptorSet(names.ToArray());
			this.scope.Assign(new Sample<IDescriptorSet, IDescriptorSet>(data, data));
		}

		/// <summary>
		/// A channel's voltage or current axis spans the range its setting predicts; a computed
		/// column's axis is -1 to 1 in its unit.
		/// </summary>
		private bool PredicateScopeRange(Sample<IDescriptor, IDescriptor> datum, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
		{
			// Works on copies of the four bounds, so each axis can be predicted separately and
			// then rebuilt into the range.
			double x0 = range.Minimum.X, x1 = range.Maximum.X, y0 = range.Minimum.Y, y1 = range.Maximum.Y;
			PhysicalUnit ux = unit.X, uy = unit.Y;
			// The single "|" evaluates both axes, even when X already matched. A name that matches
			// no channel keeps its incoming bounds and unit.
			bool found = this.PredicateAxis(datum.X.Name, ref x0, ref x1, ref ux) | this.PredicateAxis(datum.Y.Name, ref y0, ref y1, ref uy);
			range = new Range<double, double>(new Sample<double, double>(x0, y0), new Sample<double, double>(x1, y1));
			unit = new Sample<PhysicalUnit, PhysicalUnit>(ux, uy);
			// The computed columns always get to adjust the range as well. The result is true if
			// either a channel or a computed column matched.
			return this.arithmetics.Predicate(new Sample<string, string>(datum.X.Name, datum.Y.Name), ref range, ref unit) | found;
		}

		private bool PredicateAxis(string name, ref double minimum, ref double maximum, ref PhysicalUnit unit)
		{
			foreach (SmuChannelSetting channel in this.channels)
			{
				ISmuOperationRangePredicate predicate = (ISmuOperationRangePredicate)channel.Setting;
				if (name == channel.Assignment.VName) { predicate.PredicateVRange(ref minimum, ref maximum); unit = PhysicalUnit.Parse("V"); return true; }
				if (name == channel.Assignment.IName) { predicate.PredicateIRange(ref minimum, ref maximum); unit = PhysicalUnit.Parse("A"); return true; }
			}
			return false;
		}

		#endregion

		#region Trace

		/// <summary>
		/// Runs the circulations; each runs every secondary step, duplex pass and interlaced pass
		/// and records one trace a step and duplex pass. Stops on abort, on an instrument error
		/// or at the first sample inside the stop range, which ends the trace.
		/// </summary>
		protected override ITrace<double, double> Trace()
		{
			// EnterTracing is paired with ExitTracing in the finally block below.
			this.EnterTracing();
			// last and lastIndex feed the returned trace. If no pass completes, the trace is
			// empty.
			IList<ExtendedSample<IQualifiedDouble>> last = new List<ExtendedSample<IQualifiedDouble>>();
			int lastIndex = 0;
			Range<double, double> scoping;
			ISmuMeasurementCommonSetting common;
			ISmuDirectSamplingCommonOperator sampling = null;
			try
			{
				StringCollection keys;
				lock (this.sync)
				{
					// An auto-ranging scope follows the settings as they are now.
					if (this.scope.AutoRanging) this.scope.Assign(this.scope.Datum);
					// The range is captured once, so every pass of this trace uses the same
					// scoping.
					scoping = this.scope.Range;
					keys = this.CollectKeys();
					common = this.PrepareCommon();
					sampling = common.DirectSampling;
					// Arms direct sampling with a trigger built from both sweep settings.
					// EnumerateSampling supplies the channels that can be sampled.
					sampling.PresetArming(new SmuDirectSamplingTriggerOperator(this.primary, this.secondary)).Charge(this.EnumerateSampling);
					// Sets up the common, the primary and every channel and pulse setting before
					// the first pass.
					foreach (InstrumentalSetting setting in this.EnumerateSettings((InstrumentalSetting)common)) setting.SetUp();
				}
				IExtendedSampleFinder<IQualifiedDouble> finder = this.PredicateAbnormality();
				bool stopped = false;
				do
				{
					// A fresh set of traces is made for each circulation and recorded as one track
					// at its end.
					SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces = new SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>>();
					for (int step = 0; step < this.secondary.StepCount && !stopped; step++)
					{
						this.secondary.StepIndex = step;
						// The primary is rewound at each secondary step before the duplex and
						// interlaced passes.
						this.primary.Rewind();
						// For example, 3 steps with 2 duplex passes of 1 interlaced pass each make
						// 6 measurements and 6 traces.
						for (int duplex = 0; duplex < this.primary.Duplex.Count && !stopped; duplex++, this.primary.Duplex.IndexNext())
						{
							InterlacedList<ExtendedSample<IQualifiedDouble>> trace = new InterlacedList<ExtendedSample<IQualifiedDouble>>();
							for (int pass = 0; pass < this.primary.Interlacing.Count && !stopped; pass++, this.primary.Interlacing.IndexNext())
							{
								List<ExtendedSample<IQualifiedDouble>> samples = this.Measure(keys, common, sampling, scoping);
								// Index of the first sample the abnormality finder reports as
								// found, or -1.
								int found = samples.FindIndex(x => finder.Find(x) != null && finder.Found);
								// Keeps the stop sample and drops the rest. For example, with 10
								// samples and found 3, indices 4 to 9 are removed.
								if (found >= 0) samples.RemoveRange(found + 1, samples.Count - found - 1);
								this.Arrange(trace, samples);
								// Once stopped, every loop condition fails. The remaining passes,
								// steps and circulations are skipped, but the traces gathered so
								// far are still recorded below.
								stopped = found >= 0 || this.Aborting || this.ErrorAsserted;
							}
							// Traces are keyed by the step index of the latest pass's retrieval
							// setting, so an equal key replaces the earlier trace.
							traces[this.retrieval.StepIndex] = trace;
							last = trace.Values;
							lastIndex = this.retrieval.StepIndex;
						}
					}
					this.Recorder.Record(new TraceTrackKey(keys), traces);
					this.Tracker.Track(this.Recorder.GetLastTrack());
				}
				while (!stopped && !this.Circulation.Count().Completed);
			}
			finally
			{
				// Sampling is unindexed even after an exception. The nested finally ensures
				// ExitTracing still runs if Unindex throws.
				try { if (sampling != null) sampling.Unindex(); } finally { this.ExitTracing(); }
			}
			// An exception skips this, so completion is only notified on a normal return.
			this.NotifyCompletion();
			return new CompactTrace<double, double>(lastIndex, scoping, CreateSampleArray(last));
		}

		protected override ErrorCode[] GetErrorMask()
		{
			return new ErrorCode[] { new ErrorCode(227) };
		}

		/// <summary>
		/// X, Y, and with all data the other channel data and computed columns.
		/// </summary>
		private StringCollection CollectKeys()
		{
			StringCollection keys = new StringCollection();
			// X and Y are always the first two keys, so they are the first two values of every
			// sample.
			keys.Add(this.scope.Datum.X.Name);
			keys.Add(this.scope.Datum.Y.Name);
			if (this.AcquireAllData)
			{
				// Adds the remaining channel and computed names in scope order, skipping any
				// already present.
				foreach (IDescriptor name in this.scope.Data.X) if (!keys.Contains(name.Name)) keys.Add(name.Name);
			}
			return keys;
		}

		/// <summary>
		/// The pulse common when a channel is pulsed, else the staircase one; the hold time is the
		/// primary's, plus the secondary's when there is a secondary channel.
		/// </summary>
		private ISmuMeasurementCommonSetting PrepareCommon()
		{
			bool pulsed = this.channels.Exists(x => x.Assignment.Pulsed);
			ISmuMeasurementCommonSetting common = pulsed ? (ISmuMeasurementCommonSetting)this.pulseCommon : this.stepCommon;
			this.primary.Pulsed = pulsed;
			// For example, a primary hold of 0.1 and a secondary hold of 0.05 give 0.15. Without a
			// secondary channel the hold is 0.1.
			common.HoldTime = new FullScaleQualifiedDouble(this.primary.HoldTime.Value + (this.secondary.Channel.IsNull ? 0.0 : this.secondary.HoldTime.Value));
			common.PresetAdcSetting();
			return common;
		}

		private IList<InstrumentalSetting> EnumerateSettings(InstrumentalSetting common)
		{
			// SetUp and SendUpdates both walk this list, in this order: the common, the primary,
			// each channel setting and then each pulse.
			List<InstrumentalSetting> settings = new List<InstrumentalSetting> { common, this.primary };
			foreach (SmuChannelSetting channel in this.channels) settings.Add(channel.Setting);
			foreach (SmuPulseChannelSetting pulse in this.pulses.Values) settings.Add(pulse);
			return settings;
		}

		private IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> EnumerateSampling()
		{
			List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> list = new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>();
			// Pairs each channel's assignment, as its data name, with its setting as a direct
			// sampling operator.
			foreach (SmuChannelSetting channel in this.channels) list.Add(new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(channel.Assignment, (ISmuDirectSamplingOperator)channel.Setting));
			return list;
		}

		/// <summary>
		/// One pass: sends what changed, triggers, reads the rows, feeds the armed samplers and
		/// computes the columns; returns the rows in key order.
		/// </summary>
		private List<ExtendedSample<IQualifiedDouble>> Measure(StringCollection keys, ISmuMeasurementCommonSetting common, ISmuDirectSamplingCommonOperator sampling, Range<double, double> scoping)
		{
			List<ChannelDataDecoder> decoders = new List<ChannelDataDecoder>();
			List<ChannelDataGenerator> generators = new List<ChannelDataGenerator>();
			int rows;
			lock (this.sync)
			{
				// Takes the current sweep positions into a new retrieval setting that Arrange and
				// Trace read after this pass.
				this.retrieval = new RetrievalSetting(this.primary, this.secondary, scoping, true);
				sampling.Sync();
				// Changed commands are sent before the monitored channels are chosen. A second
				// send follows once the monitor selection has changed.
				this.SendUpdates(common);
				StringCollection data = new StringCollection();
				foreach (string key in keys) data.Add(key);
				List<NanDataGenerator> computed = new List<NanDataGenerator>();
				// The computed columns are collected before the channels, so the operand names
				// they add to data are monitored or generated too.
				this.arithmetics.Collect(data, computed);
				List<KeyValuePair<Channel, ChannelDataDecoder[]>> entries = new List<KeyValuePair<Channel, ChannelDataDecoder[]>>();
				foreach (SmuChannelSetting channel in this.channels) channel.Collect(data, entries, generators);
				List<Channel> monitored = new List<Channel>();
				foreach (KeyValuePair<Channel, ChannelDataDecoder[]> entry in entries) { monitored.Add(entry.Key); decoders.AddRange(entry.Value); }
				// Computed columns go last, after the channels' generators, and start as the
				// values their generators produce.
				generators.AddRange(computed.ConvertAll(x => (ChannelDataGenerator)x));
				common.PresetMonitorChannels(monitored.ToArray());
				this.SendUpdates(common);
				// For example, 11 interlaced steps with a sample division of 2 give 22 rows.
				rows = this.primary.InterlacedStepCount * this.primary.SampleDivision;
			}
			// The trigger is written outside the lock. Any write failure becomes a
			// TraceTriggerException.
			try { this.cuio.Write(new Xe()); }
			catch (Exception) { throw new TraceTriggerException(); }
			IQualifiedDouble[][] table = new IQualifiedDouble[rows][];
			// Decoder columns come first, then generator columns, in the same order as columns
			// below.
			for (int i = 0; i < rows; i++) table[i] = new IQualifiedDouble[decoders.Count + generators.Count];
			// The read must report one result per decoder, or the pass fails. When nothing is
			// monitored, no read is done.
			if (decoders.Count > 0 && new DataFmt1XBin8BReader(this.cuio, decoders.ToArray()).Read(ReadTimeout, table, 0) != decoders.Count) throw new TraceRetrievalException();
			foreach (SmuChannelSetting channel in this.channels)
			{
				ISmuDirectSamplerOperation operation = ((ISmuDirectSamplingOperator)channel.Setting).Operation;
				// Only channels with arming events are fed, and any failed feed fails the pass.
				if (operation.ArmingEventCount > 0 && !operation.Feed()) throw new TraceRetrievalException();
			}
			sampling.Index();
			List<string> columns = decoders.ConvertAll(x => x.Datum.Name);
			for (int k = 0; k < generators.Count; k++)
			{
				columns.Add(generators[k].Datum.Name);
				// Each generator fills its column by row index.
				for (int i = 0; i < rows; i++) table[i][decoders.Count + k] = generators[k].Generate(i);
			}
			this.Compute(table, columns);
			List<ExtendedSample<IQualifiedDouble>> samples = new List<ExtendedSample<IQualifiedDouble>>();
			foreach (IQualifiedDouble[] row in table)
			{
				IQualifiedDouble[] values = new IQualifiedDouble[keys.Count];
				// A key with no column, or an empty cell, becomes NaN. For example, keys V1, I1, R
				// with no R column give NaN as the third value.
				for (int k = 0; k < keys.Count; k++) { int c = columns.IndexOf(keys[k]); values[k] = c < 0 || row[c] == null ? new FullScaleQualifiedDouble(double.NaN) : row[c]; }
				samples.Add(new ExtendedSample<IQualifiedDouble>(values));
			}
			return samples;
		}

		private void SendUpdates(ISmuMeasurementCommonSetting common)
		{
			List<ICommandCache> updates = new List<ICommandCache>();
			// Each setting adds the commands it needs to resend, and they are written in the
			// settings' order.
			foreach (InstrumentalSetting setting in this.EnumerateSettings((InstrumentalSetting)common)) setting.CollectUpdates(updates);
			foreach (ICommandCache command in updates) this.cuio.Write(command.Cache());
		}

		/// <summary>
		/// Fills the computed columns row by row: each operand names a column or is a number.
		/// </summary>
		private void Compute(IQualifiedDouble[][] table, List<string> columns)
		{
			// All operands share this indexer, so advancing it moves every operand to the same
			// row.
			ArithmeticVariableIndexer<int> row = new ArithmeticVariableIndexer<int>(0);
			List<KeyValuePair<string, IArithmeticOperand>> operands = new List<KeyValuePair<string, IArithmeticOperand>>();
			// Each column becomes an operand named after the column. It reads and writes that
			// column at the indexer's current row.
			for (int c = 0; c < columns.Count; c++) operands.Add(new KeyValuePair<string, IArithmeticOperand>(columns[c], new ArithmeticVariableSequence<int>(row, new ColumnAccessor(table, c))));
			List<IList<IArithmeticOperator>> operators = new List<IList<IArithmeticOperator>>();
			this.arithmetics.Compose(operands, operators);
			// Operators run once per row and write results back into the table. For example, a
			// 3-row table is operated on 3 times.
			for (row.Index = 0; row.Index < table.Length; row.Index++) ArithmeticBinomial.Operate(operators);
		}

		/// <summary>
		/// Places a pass's samples on the grid of the whole sweep: the forward half, then, for a
		/// double sweep, the way back after it.
		/// </summary>
		private void Arrange(InterlacedList<ExtendedSample<IQualifiedDouble>> trace, List<ExtendedSample<IQualifiedDouble>> samples)
		{
			// half is the length of the forward sweep. gain spaces the samples on the full grid.
			int half = this.primary.InterlacedStepCount, gain = this.retrieval.SampleIndexGain;
			// The first samples, up to half of them, go forward from the start of the grid.
			trace.Arrange(0, Interlace.PredicateDirectionalOffset(true, this.retrieval), gain, samples, 0, Math.Min(half, samples.Count));
			if (samples.Count > half)
			{
				// Samples beyond half are the way back. For example, with half 11 and 22 samples,
				// samples 11 to 21 are placed in reverse after alignment. A trace cut short to 5
				// samples has no way back.
				trace.Arrange(Interlace.PredicateCompleteAlignment(this.retrieval), Interlace.PredicateDirectionalOffset(false, this.retrieval), gain, samples, half, samples.Count - half);
			}
		}

		/// <summary>
		/// A column of the rows of one pass, as an operand.
		/// </summary>
		private sealed class ColumnAccessor : ArithmeticVariableSequence<int>.IAccessor
		{
			private readonly IQualifiedDouble[][] table;
			private readonly int column;

			public ColumnAccessor(IQualifiedDouble[][] table, int column)
			{
				this.table = table;
				this.column = column;
			}

			public IQualifiedDouble this[int index]
			{
				// Reads and writes go straight to the table, so computed results land in the
				// pass's rows.
				get { return this.table[index][this.column]; }
				set { this.table[index][this.column] = value; }
			}
		}

		#endregion

		#region Tracking

		protected override void SwitchTracking(TraceTracking tracking)
		{
			// All three are replaced together, so recording, tracking and exposure stay on one
			// tracking.
			this.recorder = tracking.Recorder;
			this.tracker = tracking.Tracker;
			this.exposure = tracking.Exposure;
		}

		protected override void TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track)
		{
			this.tracker.Track(track);
		}

		#endregion

		#region Settings

		/// <summary>
		/// Reads the IvTracerSetting tree; an entry that is not there keeps the current value.
		/// </summary>
		protected override void ReadSetting(ISetReader reader)
		{
			Entry entry = new Entry();
			ISetReader set = null;
			reader.Get(entry.ToString(), ref set);
			// With no IvTracerSetting entry, the configuration is left untouched.
			if (set == null) return;
			// Channels are read first, so the sweep, bias and pulse entries below find the rebuilt
			// channels.
			this.ReadChannels(set, entry.Channel);
			ISetReader common = null;
			set.Get(entry.Common.ToString(), ref common);
			IElementReader<bool> all = null;
			if (common != null) common.Get(entry.Common.AcquireAllData.ToString(), ref all);
			// AcquireAllData changes only when the element is present.
			if (all != null) this.AcquireAllData = all.Read(new BoolParser());
			this.stepCommon.Read(Xfer.Argue(set, entry.StepCommon));
			this.pulseCommon.Read(Xfer.Argue(set, entry.PulseCommon));
			ISetReader primarySet = null, secondarySet = null;
			set.Get(entry.Primary.ToString(), ref primarySet);
			if (primarySet != null)
			{
				this.primary.Read(Xfer.Argue(primarySet, entry.Primary.Common));
				this.ReadSweepChannel(primarySet, entry.Primary.Channel.ToString(), entry.Primary.Channel.Sweep, entry.Primary.Channel.Pulse, SmuOutputFunction.Primary);
			}
			set.Get(entry.Secondary.ToString(), ref secondarySet);
			if (secondarySet != null)
			{
				this.secondary.Read(Xfer.Argue(secondarySet, entry.Secondary.Common));
				this.ReadSweepChannel(secondarySet, entry.Secondary.Channel.ToString(), entry.Secondary.Channel.Sweep, entry.Secondary.Channel.Pulse, SmuOutputFunction.Secondary);
			}
			ICollectionReader bias = null;
			set.Get(entry.Bias.ToString(), ref bias);
			// Bias items are matched to constant channels by position. For example, 3 items and 2
			// constant channels read 2 items, and the extras on either side are ignored.
			List<SmuChannelSetting> constants = this.channels.FindAll(x => x.OutputFunction == SmuOutputFunction.Constant);
			for (int i = 0; bias != null && i < Math.Min(bias.ItemCount, constants.Count); i++)
			{
				ISetReader item = null;
				bias.Get(i, ref item);
				ISetReader constant = null;
				item.Get(entry.Bias.Channel.Constant.ToString(), ref constant);
				if (constant != null) ((SmuBiasChannelSetting)constants[i].Setting).Read(Xfer.Argue(item, entry.Bias.Channel.Constant));
				// The pulse is read only when the item has a pulse entry and the channel is
				// pulsed.
				this.ReadPulse(item, entry.Bias.Channel.Pulse, constants[i].Assignment);
			}
			ScopeSetting<double, double> scope = this.scope;
			ISetReader scopeSet = null;
			set.Get(entry.Scope.ToString(), ref scopeSet);
			// The scope is read only when present, through the ref to the same scope object.
			if (scopeSet != null) ScopeSettingXferring.Read(Xfer.Argue(set, entry.Scope), ref scope);
			this.arithmetics.Read(Xfer.Argue(set, entry.Arithmetics));
			DirectSamplingXferring.Read(Xfer.Argue(set, entry.Sampling), ref this.samplingTraits);
			// Done last, because reading the computed columns may have changed the enabled IDs.
			this.AssignScopeData();
		}

		protected override void WriteSetting(ISetWriter writer)
		{
			Entry entry = new Entry();
			ISetWriter set = null;
			writer.Get(entry.ToString(), ref set);
			// The writing order differs from the reading order. Reading looks entries up by name,
			// except for the bias items.
			ScopeSettingXferring.Write(Xfer.Argue(set, entry.Scope), this.scope);
			ISetWriter common = null;
			set.Get(entry.Common.ToString(), ref common);
			IElementWriter<bool> all = null;
			common.Get(entry.Common.AcquireAllData.ToString(), ref all);
			all.Write(new BoolTextizer(), this.AcquireAllData);
			this.stepCommon.Write(Xfer.Argue(set, entry.StepCommon));
			this.pulseCommon.Write(Xfer.Argue(set, entry.PulseCommon));
			this.WriteChannels(set, entry.Channel);
			ISetWriter primarySet = null, secondarySet = null;
			set.Get(entry.Primary.ToString(), ref primarySet);
			this.primary.Write(Xfer.Argue(primarySet, entry.Primary.Common));
			this.WriteSweepChannel(primarySet, entry.Primary.Channel.ToString(), entry.Primary.Channel.Sweep, entry.Primary.Channel.Pulse, this.primary.Channel);
			set.Get(entry.Secondary.ToString(), ref secondarySet);
			this.secondary.Write(Xfer.Argue(secondarySet, entry.Secondary.Common));
			// A Null sweep channel writes no channel entry, but the sweep's common settings are
			// still written.
			this.WriteSweepChannel(secondarySet, entry.Secondary.Channel.ToString(), entry.Secondary.Channel.Sweep, entry.Secondary.Channel.Pulse, this.secondary.Channel);
			ICollectionWriter bias = null;
			set.Get(entry.Bias.ToString(), ref bias);
			// Constant channels are written in list order, which is the order ReadSetting uses to
			// match bias items by position.
			foreach (SmuChannelSetting constant in this.channels.FindAll(x => x.OutputFunction == SmuOutputFunction.Constant))
			{
				ISetWriter item = null;
				bias.Get(entry.Bias.Channel.ToString(), ref item);
				((SmuBiasChannelSetting)constant.Setting).Write(Xfer.Argue(item, entry.Bias.Channel.Constant));
				SmuPulseChannelSetting pulse;
				if (this.pulses.TryGetValue(constant.Assignment, out pulse)) pulse.Write(Xfer.Argue(item, entry.Bias.Channel.Pulse));
			}
			this.arithmetics.Write(Xfer.Argue(set, entry.Arithmetics));
			DirectSamplingXferring.Write(Xfer.Argue(set, entry.Sampling), this.samplingTraits);
		}

		/// <summary>
		/// A Channel collection replaces the whole configuration, one item a channel.
		/// </summary>
		private void ReadChannels(ISetReader set, Entry.ChannelConfigurationEntry entry)
		{
			ICollectionReader collection = null;
			set.Get(entry.ToString(), ref collection);
			if (collection == null) return;
			// All items are parsed before anything is removed. A bad unit or an unknown mode or
			// function throws before the configuration changes.
			List<SmuChannelAssignment> assignments = new List<SmuChannelAssignment>();
			for (int i = 0; i < collection.ItemCount; i++)
			{
				ISetReader item = null;
				collection.Get(i, ref item);
				SmuChannelAssignment a = new SmuChannelAssignment(
					this.ResolveUnit(ReadText(item, entry.Assignment.Unit)), ReadText(item, entry.Assignment.VName), ReadText(item, entry.Assignment.IName),
					(SmuOutputMode)Enum.Parse(typeof(SmuOutputMode), ReadText(item, entry.Assignment.Mode)),
					(SmuOutputFunction)Enum.Parse(typeof(SmuOutputFunction), ReadText(item, entry.Assignment.Function)));
				ISetReader options = null;
				item.Get(entry.Assignment.Options.ToString(), ref options);
				if (options != null) a.Options = new ChannelUnitOption(Xfer.Argue(options, entry.Assignment.Options));
				assignments.Add(a);
			}
			foreach (SmuChannelSetting channel in this.channels.ToArray()) this.Remove(channel.Assignment);
			// Channels are added in item order, so a later primary or secondary demotes an earlier
			// one of the same function.
			foreach (SmuChannelAssignment a in assignments) this.Add(a);
		}

		private void WriteChannels(ISetWriter set, Entry.ChannelConfigurationEntry entry)
		{
			ICollectionWriter collection = null;
			set.Get(entry.ToString(), ref collection);
			foreach (SmuChannelSetting channel in this.channels)
			{
				SmuChannelAssignment a = channel.Assignment;
				ISetWriter item = null;
				collection.Get(entry.Assignment.ToString(), ref item);
				WriteText(item, entry.Assignment.Unit, a.Unit.Name);
				WriteText(item, entry.Assignment.VName, a.VName);
				WriteText(item, entry.Assignment.IName, a.IName);
				WriteText(item, entry.Assignment.Mode, a.Mode.ToString());
				WriteText(item, entry.Assignment.Function, a.Function.ToString());
				ISetWriter options = null;
				item.Get(entry.Assignment.Options.ToString(), ref options);
				IElementWriter<int> order = null;
				options.Get(entry.Assignment.Options.Order.ToString(), ref order);
				// Each channel's order and model names are always written, even when options were
				// never read.
				order.Write(new IntTextizer(), a.Options.Order);
				ICollectionWriter models = null;
				options.Get(entry.Assignment.Options.Models.ToString(), ref models);
				string[] names = new string[a.Options.Models.Count];
				a.Options.Models.CopyTo(names, 0);
				models.Write(new StringTextizer(), names);
			}
		}

		private void ReadSweepChannel(ISetReader set, string name, Entry.SweepChannelEntry sweep, Entry.PulseChannelEntry pulse, SmuOutputFunction function)
		{
			ISetReader channel = null;
			set.Get(name, ref channel);
			// The first channel with the given function receives the entry. With no such channel,
			// or no channel entry, nothing is read.
			SmuChannelSetting found = this.channels.Find(x => x.OutputFunction == function);
			if (channel == null || found == null) return;
			ISetReader sweepSet = null;
			channel.Get(sweep.ToString(), ref sweepSet);
			if (sweepSet != null)
			{
				// The setting's type decides whether it reads as a primary or a secondary sweep
				// channel.
				if (found.Setting is SmuPrimarySweepChannelSetting) ((SmuPrimarySweepChannelSetting)found.Setting).Read(Xfer.Argue(channel, sweep));
				else ((SmuSecondarySweepChannelSetting)found.Setting).Read(Xfer.Argue(channel, sweep));
			}
			this.ReadPulse(channel, pulse, found.Assignment);
		}

		private void WriteSweepChannel(ISetWriter set, string name, Entry.SweepChannelEntry sweep, Entry.PulseChannelEntry pulse, ISmuChannelUnitSetting unit)
		{
			// With no channel for the function, no channel entry is written.
			if (unit.IsNull) return;
			SmuChannelSetting found = (SmuChannelSetting)unit;
			ISetWriter channel = null;
			set.Get(name, ref channel);
			if (found.Setting is SmuPrimarySweepChannelSetting) ((SmuPrimarySweepChannelSetting)found.Setting).Write(Xfer.Argue(channel, sweep));
			else ((SmuSecondarySweepChannelSetting)found.Setting).Write(Xfer.Argue(channel, sweep));
			SmuPulseChannelSetting pulseSetting;
			if (this.pulses.TryGetValue(found.Assignment, out pulseSetting)) pulseSetting.Write(Xfer.Argue(channel, pulse));
		}

		private void ReadPulse(ISetReader set, Entry.PulseChannelEntry entry, SmuChannelAssignment assignment)
		{
			ISetReader pulseSet = null;
			set.Get(entry.ToString(), ref pulseSet);
			SmuPulseChannelSetting pulse;
			if (pulseSet != null && this.pulses.TryGetValue(assignment, out pulse)) pulse.Read(Xfer.Argue(set, entry));
		}

		private SmuDescriptor ResolveUnit(string name)
		{
			SmuDescriptorSet units = this.context.Configuration.Map.GetSmuDescriptors();
			// Units are matched by exact name. An unknown name throws ArgumentException, which the
			// host reports as an error.
			for (int i = 0; i < units.Count; i++) if (units[i].Name == name) return units[i];
			throw new ArgumentException(name + " is not found.");
		}

		private static string ReadText(ISetReader set, XferEntry entry)
		{
			IElementReader<string> reader = null;
			set.Get(entry.ToString(), ref reader);
			// Reads the named string element of a channel item.
			return reader.Read(new StringParser());
		}

		private static void WriteText(ISetWriter set, XferEntry entry, string value)
		{
			IElementWriter<string> writer = null;
			set.Get(entry.ToString(), ref writer);
			writer.Write(new StringTextizer(), value);
		}

		#endregion
	}
}
