/*
 * Base for tracers that run a trace on the instrument and report its end through the Completed
 * event. The explicit Trace entry holds a private lock and calls the subclass Trace; on failure it
 * returns an empty trace and raises Completed with the exception. The protected EnterTracing and
 * ExitTracing reset per-trace flags, switch the control unit into and out of extended command
 * mode, and listen for error and interlock events in between. Settings and tracking calls take a
 * separate lock.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;
	using Agilent.B1500.InterOpModels;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
	using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
	using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using Agilent.B1500.Transport;
	using System.Collections.Generic;

#pragma warning disable 659
	public abstract class Tracer : AutoMarshalByRefObject, ITracer<double, double>
#pragma warning restore 659
	{
		/// <summary>
		/// Lock for Read, Write, Track and tracking swaps; it is distinct from tracing, so these
		/// calls don't wait on a running trace.
		/// </summary>
		protected readonly object sync;
		protected readonly ISetupContext context;
		protected readonly IControlUnitIO cuio;
		/// <summary>
		/// Held for a whole trace and for circulation presets, so a preset can't swap the counter
		/// mid-trace.
		/// </summary>
		private readonly object tracing;
		/// <summary>
		/// Abort sets this without taking any lock, so it is volatile to be seen by a running
		/// trace.
		/// </summary>
		private volatile bool aborting;
		private volatile bool errorAsserted;
		/// <summary>
		/// Set by the interlock event handler during a trace and rethrown by ExitTracing after the
		/// control unit is restored.
		/// </summary>
		private InterlockOpenException interlockOpen;
		private ExceptionEventHandler completed;
		private ICounter circulation;
		protected abstract IArithmeticOperationSetting Arithmetics
		{
			get;
		}
		protected abstract IScopeSetting<double, double> ScopeSetting
		{
			get;
		}
		protected abstract IStopCondition<double, double> StopCondition
		{
			get;
		}
		protected abstract TraceRecorder Recorder
		{
			get;
		}
		protected abstract TraceTracker Tracker
		{
			get;
		}
		protected abstract TraceExposure Exposure
		{
			get;
		}
		protected abstract IRetrievalSetting RetrievalSetting
		{
			get;
		}
		protected Tracer(ISetupContext context)
		{
			sync = Typesafe.ThrowForNull(context);
			this.context = Typesafe.ThrowForNull(context);
			cuio = this.context.Cuio;
			tracing = new object();
			aborting = false;
			errorAsserted = false;
			interlockOpen = null;
			// Starting with a no-op handler keeps completed non-null, so it can be invoked without
			// a null check even after every subscriber is removed.
			completed = new ExceptionEventHandler(Fallback);
			circulation = new InfiniteCounter();
		}
		IArithmeticOperationSetting ITracer<double, double>.Arithmetics
		{
			get
			{
				return Arithmetics;
			}
		}
		IScopeSetting<double, double> ITracer<double, double>.ScopeSetting
		{
			get
			{
				return ScopeSetting;
			}
		}
		IStopCondition<double, double> ITracer<double, double>.StopCondition
		{
			get
			{
				return StopCondition;
			}
		}
		ITraceRecorder ITracer<double, double>.Recorder
		{
			get
			{
				return Recorder;
			}
		}
		ITraceTracker ITracer<double, double>.Tracker
		{
			get
			{
				return Tracker;
			}
		}
		ITraceExposure ITracer<double, double>.Exposure
		{
			get
			{
				return Exposure;
			}
		}
		IRetrievalSetting ITracer<double, double>.RetrievalSetting
		{
			get
			{
				// Waits for any trace in progress before handing out the retrieval setting.
				lock (tracing)
				{
					return RetrievalSetting;
				}
			}
		}
		public event ExceptionEventHandler Completed
		{
			add
			{
				completed += value;
			}
			remove
			{
				completed -= value;
			}
		}
		void ITracer<double, double>.PresetInfiniteCirculation()
		{
			lock (tracing)
			{
				circulation = new InfiniteCounter();
			}
		}
		void ITracer<double, double>.PresetFiniteCirculation(int count)
		{
			lock (tracing)
			{
				circulation = new FiniteCounter(count);
			}
		}
		/// <summary>
		/// Exceptions never reach the caller: the empty trace is returned and the finally block
		/// raises Completed with the exception on the way out.
		/// </summary>
		ITrace<double, double> ITracer<double, double>.Trace()
		{
			lock (tracing)
			{
				try
				{
					return Trace();
				}
				catch (System.Exception e)
				{
					try
					{
						return CompactTrace<double, double>.Empty;
					}
					finally
					{
						NotifyCompletion(e);
					}
				}
			}
		}
		void ITracer<double, double>.Abort()
		{
			Abort();
		}
		/// <summary>
		/// Raises Completed, carrying TracingAbortedException if Abort has set the flag since the
		/// last EnterTracing, and empty arguments otherwise.
		/// </summary>
		void ITracer<double, double>.Cancel()
		{
			NotifyCompletion();
		}
		/// <summary>
		/// Only sets the flag and interrupts nothing here; since EnterTracing clears the flag, an
		/// Abort made before EnterTracing runs is discarded.
		/// </summary>
		public void Abort()
		{
			try
			{
				aborting = true;
			}
			catch (System.Exception e)
			{
				NotifyCompletion(e);
			}
		}
		public void Track(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track)
		{
			lock (sync)
			{
				TrackOn(track);
			}
		}
		public void Read(ISetReader reader)
		{
			lock (sync)
			{
				ReadSetting(Typesafe.ThrowForNull(reader));
			}
		}
		public void Write(ISetWriter writer)
		{
			lock (sync)
			{
				WriteSetting(Typesafe.ThrowForNull(writer));
			}
		}
		public TraceTracking GetTracking()
		{
			lock (sync)
			{
				return new TraceTracking(Recorder, Tracker, Exposure);
			}
		}
		public Tracer SetTracking(TraceTracking tracking)
		{
			lock (sync)
			{
				// A null tracking is replaced by a default TraceTracking; returning this allows
				// chaining.
				SwitchTracking(tracking == null ? new TraceTracking() : tracking);
				return this;
			}
		}
		protected abstract ITrace<double, double> Trace();
		protected abstract ErrorCode[] GetErrorMask();
		protected abstract void ReadSetting(ISetReader reader);
		protected abstract void WriteSetting(ISetWriter writer);
		protected abstract void SwitchTracking(TraceTracking tracking);
		protected abstract void TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track);
		protected delegate bool Retrieving(IExtendedSampleFinder<IQualifiedDouble> finder, out Range<double, double> scoping, out List<ExtendedSample<IQualifiedDouble>> samples, TraceTrackKey key);
		protected delegate ITrace<double, double> Tracing();
		protected class TraceRetrievalException : System.ApplicationException
		{
			public TraceRetrievalException()
			{
			}
		}
		protected class TraceTriggerException : System.ApplicationException
		{
			public TraceTriggerException()
			{
			}
		}
		protected bool Aborting
		{
			get
			{
				return aborting;
			}
		}
		protected bool ErrorAsserted
		{
			get
			{
				return errorAsserted;
			}
		}
		protected ICounter Circulation
		{
			get
			{
				return circulation;
			}
		}
		protected void EnterTracing()
		{
			// The counter is replaced by its clone, so each trace counts on a new object; for
			// InfiniteCounter the clone is a fresh never-completing counter.
			circulation = Typesafe.Clone<ICounter>(circulation);
			interlockOpen = null;
			errorAsserted = false;
			aborting = false;
			cuio.EnterExtendedCommandMode();
			MaskNoError();
			Recorder.StartTimer();
			ClearError();
			// Handlers are attached only after ClearError, so errors raised while clearing don't
			// set errorAsserted.
			EnableRuntimeErrorHandling();
		}
		/// <summary>
		/// The finally block detaches the handlers even if a write to the control unit throws. An
		/// open interlock is thrown before errors are checked, so it takes precedence.
		/// </summary>
		protected void ExitTracing()
		{
			try
			{
				Recorder.StopTimer();
				MaskNoError();
				cuio.Write(new XxParam3(XxParam3.Mode.Grid));
				cuio.Write(new XxParam4(XxParam4.Mode.Unconditional));
				cuio.ExitExtendedCommandMode();
				if (null != interlockOpen)
				{
					throw interlockOpen;
				}
				AssertNoError();
			}
			finally
			{
				DisableRuntimeErrorHandling();
			}
		}
		protected void NotifyCompletion()
		{
			completed(this, aborting ? new ExceptionEventArgs(new TracingAbortedException()) : ExceptionEventArgs.Empty);
		}
		protected IExtendedSampleFinder<IQualifiedDouble> PredicateAbnormality()
		{
			return CreateAbnormalSampleFinder(StopCondition);
		}
		/// <summary>
		/// Copies each sample's X.Value and Y.Value into plain doubles, keeping order and count; an
		/// empty list gives an empty array.
		/// </summary>
		protected static Sample<double, double>[] CreateSampleArray(IList<ExtendedSample<IQualifiedDouble>> samples)
		{
			Sample<double, double>[] array = new Sample<double, double>[samples.Count];
			for (int index = 0; index < array.Length; index++)
			{
				ExtendedSample<IQualifiedDouble> sample = samples[index];
				array[index] = new Sample<double, double>(sample.X.Value, sample.Y.Value);
			}
			return array;
		}
		/// <summary>
		/// The exception is also written to the diagnostics trace listeners before subscribers are
		/// called.
		/// </summary>
		private void NotifyCompletion(System.Exception e)
		{
			System.Diagnostics.Trace.WriteLine(e);
			completed(this, new ExceptionEventArgs(e));
		}
		private void EnableRuntimeErrorHandling()
		{
			cuio.ErrorOccurred += AssertError;
			cuio.InterlockOpened += ReportInterlockOpen;
		}
		private void DisableRuntimeErrorHandling()
		{
			cuio.InterlockOpened -= ReportInterlockOpen;
			cuio.ErrorOccurred -= AssertError;
		}
		private void AssertError(object sender, System.EventArgs args)
		{
			errorAsserted = true;
		}
		private void ReportInterlockOpen(object sender, System.EventArgs args)
		{
			// Captures the interlock voltage at event time; a later event replaces the earlier
			// exception.
			interlockOpen = new InterlockOpenException(cuio.InterlockVth);
		}
		private void MaskNoError()
		{
			cuio.Write(CreateNoErrorMask());
		}
		private void ClearError()
		{
			cuio.ClearError();
		}
		/// <summary>
		/// When the unit is offline, AssertOnline throws and the check is skipped; otherwise the
		/// buffer is cleared and Setup.ThrowOnError is called with the subclass's error mask.
		/// </summary>
		private void AssertNoError()
		{
			try
			{
				cuio.AssertOnline();
			}
			catch (OfflineOperationException)
			{
				return;
			}
			cuio.ClearBuffer();
			Setup.ThrowOnError(context, GetErrorMask());
		}
		/// <summary>
		/// Mask value 0 with error reporting turned off, written both on entering and on exiting a
		/// trace.
		/// </summary>
		private static Errmsk CreateNoErrorMask()
		{
			return new Errmsk(0) { ErrorReport = Errmsk.ErrorReports.None };
		}
		/// <summary>
		/// A stop condition marked IsNull gets the null finder; any other is turned into a
		/// rectangular finder over a QualifiedStopRange.
		/// </summary>
		private static IExtendedSampleFinder<IQualifiedDouble> CreateAbnormalSampleFinder(IStopCondition<double, double> condition)
		{
			if (condition.IsNull)
			{
				return new NullExtendedSampleFinder<IQualifiedDouble>();
			}
			return new RectangularExtendedSampleFinder<IQualifiedDouble>(new QualifiedStopRange(condition));
		}
		private static void Fallback(object sender, ExceptionEventArgs args)
		{
		}
	}
}
