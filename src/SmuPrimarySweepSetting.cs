using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// The primary sweep: hold time, sweep mode and number of steps, split into interlaced passes
    /// and, for both polarities, into two duplex passes (gain +1, then -1). Without a primary
    /// channel it is a one-step spot. Sends its mode and step count like the spot settings do.
    /// </summary>
    public class SmuPrimarySweepSetting : InstrumentalSetting, ISweepSetting, ISweepTiming, ISmuSweepPredicate
    {
        public const int MaximumStepCount = 10001;

        /// <summary>
        /// The values the Primary/Common entry holds.
        /// </summary>
        public class CommonSetting
        {
            public IQualifiedDouble HoldTime = Qualify(0.0, HoldTimeResolution);
            public SweepMode Mode = SweepMode.LinearSingle;
            public int StepCount = 1;
            public bool Interlacing;
            public bool Polarity;
        }

        private const double HoldTimeResolution = 0.01;

        private readonly CommonSetting common = new CommonSetting();
        private readonly Command<Mcws> mcws = new Command<Mcws>();
        private readonly Command<Mcpws> mcpws = new Command<Mcpws>();
        private ISmuChannelUnitSetting channel;
        private ISmuSweepModeSurrogate surrogate = new NullSmuSweepModeSurrogate();
        private IIndexer interlacing = new NullIndexer();
        private IIndexer duplex = new NullIndexer();

        public SmuPrimarySweepSetting(ISetupContext context, ISmuChannelUnitSetting channel) : base(context)
        {
            this.channel = Typesafe.ThrowForNull(channel);
        }

        public CommonSetting Common { get { return this.common; } }

        /// <summary>
        /// The primary channel; a null channel makes the sweep a spot.
        /// </summary>
        public ISmuChannelUnitSetting Channel { get { return this.channel; } set { this.channel = Typesafe.ThrowForNull(value); } }

        /// <summary>
        /// A pulsed primary channel sends the pulsed sweep command instead of the staircase one.
        /// </summary>
        public bool Pulsed { get; set; }

        public ISmuSweepModeSurrogate Surrogate { set { this.surrogate = value ?? new NullSmuSweepModeSurrogate(); } }

        public IQualifiedDouble HoldTime { get { return this.common.HoldTime; } set { this.common.HoldTime = Qualify(Math.Max(0.0, value.Value), HoldTimeResolution); } }

        public SweepMode Mode
        {
            get { return this.channel.IsNull ? SweepMode.LinearSingle : this.common.Mode; }
            set
            {
                bool changed = !Typesafe.ThrowForNull(value).Equals(this.common.Mode);
                this.common.Mode = value;
                if (changed) this.surrogate.ActForSweepModeChange();
            }
        }

        /// <summary>
        /// The number of sweep points the user asked for, 1 to MaximumStepCount.
        /// </summary>
        public int NumberOfSteps { get { return this.common.StepCount; } set { this.common.StepCount = Clip(value, 1, MaximumStepCount); } }

        public bool InterlacingEnabled { get { return this.common.Interlacing; } set { this.common.Interlacing = value; } }

        public bool Polarity { get { return this.common.Polarity; } set { this.common.Polarity = value; } }

        /// <summary>
        /// The points of the first interlaced pass; the N points split into G passes need
        /// G * (StepCount - 1) + 1 = N.
        /// </summary>
        public int StepCount { get { return this.channel.IsNull ? 1 : (this.common.StepCount - 1) / this.PredicateInterlacingCount() + 1; } }

        public IIndexer Interlacing { get { return this.interlacing; } }

        /// <summary>
        /// Passes after the first leave out the stop point, which the first pass holds.
        /// </summary>
        public int InterlacedStepCount { get { return this.interlacing.Index == 0 ? this.StepCount : this.StepCount - 1; } }

        public int TotalSampleCount { get { return (this.interlacing.Count * (this.StepCount - 1) + 1) * this.SampleDivision; } }

        /// <summary>
        /// A double sweep returns its points twice: forward, then back.
        /// </summary>
        public int SampleDivision { get { return (this.Mode is LinearDoubleSweepMode || this.Mode is LogDoubleSweepMode) ? 2 : 1; } }

        public IIndexer Duplex { get { return this.duplex; } }

        public double Gain { get { return this.duplex.Index == 0 ? 1.0 : -1.0; } }

        public ISweepSetting PredicateSweepSetting() { return this; }

        /// <summary>
        /// Starts a trace over: new pass indexers for the current number of steps and polarity.
        /// </summary>
        public void Rewind()
        {
            int count = this.channel.IsNull ? 1 : this.PredicateInterlacingCount();
            this.interlacing = count > 1 ? (IIndexer)new AliasingIndexer(count) : new NullIndexer();
            this.duplex = this.Polarity && !this.channel.IsNull ? (IIndexer)new AliasingIndexer(2) : new NullIndexer();
        }

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PrimarySweepCommonEntry> xfer)
        {
            ISetReader set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);
            if (set == null) return;
            IElementReader<IQualifiedDouble> hold = null;
            set.Get(xfer.Entry.HoldTime.ToString(), ref hold);
            if (hold != null) this.HoldTime = hold.Read(new QualifiedDoubleValueParser());
            IElementReader<SweepMode> mode = null;
            set.Get(xfer.Entry.Mode.ToString(), ref mode);
            if (mode != null) this.Mode = mode.Read(new SweepModeParser());
            IElementReader<int> steps = null;
            set.Get(xfer.Entry.NumberOfSteps.ToString(), ref steps);
            if (steps != null) this.NumberOfSteps = steps.Read(new IntParser());
            IElementReader<bool> interlacing = null;
            set.Get(xfer.Entry.Interlacing.ToString(), ref interlacing);
            if (interlacing != null) this.InterlacingEnabled = interlacing.Read(new BoolParser());
            IElementReader<bool> polarity = null;
            set.Get(xfer.Entry.Polarity.ToString(), ref polarity);
            if (polarity != null) this.Polarity = polarity.Read(new BoolParser());
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PrimarySweepCommonEntry> xfer)
        {
            ISetWriter set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);
            IElementWriter<IQualifiedDouble> hold = null;
            set.Get(xfer.Entry.HoldTime.ToString(), ref hold);
            hold.Write(new QualifiedDoubleValueTextizer(), this.HoldTime);
            IElementWriter<SweepMode> mode = null;
            set.Get(xfer.Entry.Mode.ToString(), ref mode);
            mode.Write(new SweepModeTextizer(), this.common.Mode);
            IElementWriter<int> steps = null;
            set.Get(xfer.Entry.NumberOfSteps.ToString(), ref steps);
            steps.Write(new IntTextizer(), this.NumberOfSteps);
            IElementWriter<bool> interlacing = null;
            set.Get(xfer.Entry.Interlacing.ToString(), ref interlacing);
            interlacing.Write(new BoolTextizer(), this.InterlacingEnabled);
            IElementWriter<bool> polarity = null;
            set.Get(xfer.Entry.Polarity.ToString(), ref polarity);
            polarity.Write(new BoolTextizer(), this.Polarity);
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            if (this.Pulsed)
            {
                this.mcpws.Buffer.Mode = this.Mode;
                this.mcpws.Buffer.NumOfStep = this.InterlacedStepCount;
                commands.Add(this.mcpws);
            }
            else
            {
                this.mcws.Buffer.Mode = this.Mode;
                this.mcws.Buffer.NumOfStep = this.InterlacedStepCount;
                commands.Add(this.mcws);
            }
        }

        /// <summary>
        /// Interlacing splits N points into G passes, G the smallest factor of N - 1, so that
        /// every pass has the same spacing; fewer than 3 points are not split.
        /// </summary>
        private int PredicateInterlacingCount()
        {
            int n = this.common.StepCount - 1;
            if (!this.common.Interlacing || n < 2) return 1;
            for (int g = 2; g * g <= n; g++) if (n % g == 0) return g;
            return n;
        }
    }
}
