using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest {

	/// <summary>Provides common setting handling for SMU pulse spot measurements.</summary>
	public class SmuPulseSpotCommonSetting : SmuSpotCommonSetting {

		/// <summary>Cache for sweep setting.</summary>
		private readonly Command<Mcpws> mcpws;

		/// <summary>Initializes a new instance of the SmuPulseSpotCommonSetting class.</summary>
		/// <param name="context">The context of the setup developer</param>
		public SmuPulseSpotCommonSetting(ISetupContext context) : base(context) {

			// A one-step linear single sweep turns the pulsed sweep command into a spot
			// measurement.
			this.mcpws = new Command<Mcpws>();
			this.mcpws.Buffer.Mode = SweepMode.LinearSingle;
			this.mcpws.Buffer.NumOfStep = 1;
			return;
		}

		/// <summary>Collect settings into the command group.</summary>
		/// <param name="commands">The list which commands should be added in.</param>
		protected override void CollectSetting(List<ICommandCache> commands) {
			// Only mcpws is added; the base class contributes no commands of its own.
			commands.Add(mcpws);
			return;
		}

		/// <summary>Tests stillness of setting.</summary>
		/// <returns>True if settings was saved without modifying; false otherwise.</returns>
		protected override bool TestSettingStillness() {
			// Stillness depends only on the sweep cache, because this class keeps no other
			// command.
			return this.mcpws.Cached;
		}
	}

	/// <summary>Wraps a service to provide common setting handling for SMU spot measurements.</summary>
	public abstract class SmuSpotCommonSetting : InstrumentalSetting, ISweepSetting, ISweepTiming {

		#region Service Interface Implementation.

		/// <summary>Gets the hold time.</summary>
		/// <value>Hold time. Returns not allowed state value.</value>
		public IQualifiedDouble HoldTime {
			get {
				// Spot measurements have no hold, so 0 at 10 ms resolution marks the not-allowed
				// state.
				return Qualify(0, 0.01);
			} //not allowed state
		}

		/// <summary>Gets the sweep mode.</summary>
		/// <value>Linear Sweep (single staircase).</value>
		public SweepMode Mode {
			get {
				return SweepMode.LinearSingle;
			}
		}

		/// <summary>Gets the step count.</summary>
		/// <value>1.</value>
		public int StepCount {
			get {
				return 1;
			}
		}

		/// <summary>Gets the interlaced steps indexer.</summary>
		/// <value>Mock indexer.</value>
		public IIndexer Interlacing {
			get {
				// A new empty indexer on each read, since a single spot step has no interlaced or
				// duplex steps.
				return new NullIndexer();
			}
		}

		/// <summary>Gets the interlaced step count.</summary>
		/// <value>1.</value>
		public int InterlacedStepCount {
			get {
				return 1;
			}
		}

		/// <summary>Gets the total sample count.</summary>
		/// <value>1.</value>
		public int TotalSampleCount {
			get {
				return 1;
			}
		}

		/// <summary>Gets the sample division.</summary>
		/// <value>1.</value>
		public int SampleDivision {
			get {
				return 1;
			}
		}

		/// <summary>Gets the duplex steps indexer.</summary>
		/// <value>Mock indexer.</value>
		public IIndexer Duplex {
			get {
				return new NullIndexer();
			}
		}

		/// <summary>Gets the gain.</summary>
		/// <value>1.</value>
		public double Gain {
			get {
				return 1;
			}
		}

		#endregion
		#region.Protected Members.

		/// <summary>Initializes a new instance of the SmuSpotCommonSetting class.</summary>
		/// <param name="context">The context of the setup developer.</param>
		protected SmuSpotCommonSetting(ISetupContext context) : base(context) {}

		/// <summary>Tests stillness of specific setting.</summary>
		/// <returns>True if settings was saved without modifying; false otherwise.</returns>
		protected abstract bool TestSettingStillness();

		#endregion
		#region.Public Members.

		/// <summary>Tests stillness of setting cache.</summary>
		/// <returns>True if settings have not been changed since last set up; false otherwise.</returns>
		public bool TestStillness() {
			// Delegates to the subclass, which knows which command caches it owns.
			return this.TestSettingStillness();
		}
		#endregion
	}

}
