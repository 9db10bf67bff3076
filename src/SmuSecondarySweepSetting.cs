/*
 * Holds the settings of the secondary steps: the hold time and the requested step count, which
 * Read and Write carry under the Secondary common entry, plus the index of the step being run. The
 * setters clamp their input: hold time to no less than 0, step count to 1 through
 * MaximumStepCount, and index to no less than 0. A channel whose IsNull is true makes StepCount 1
 * and so holds StepIndex at 0.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// The secondary steps: the hold time and number of steps, and the step being run. Without a
    /// secondary channel there is one step.
    /// </summary>
    public class SmuSecondarySweepSetting : IStepSetting
    {
        /// <summary>
        /// The values the Secondary/Common entry holds.
        /// </summary>
        public class CommonSetting
        {
            public IQualifiedDouble HoldTime = new FullScaleQualifiedDouble(0.0);
            public int StepCount = 1;
        }

        /// <summary>
        /// NumberOfSteps clips to this cap, so 200 becomes 128 and 0 becomes 1.
        /// </summary>
        public const int MaximumStepCount = 128;

        private readonly CommonSetting common = new CommonSetting();
        private ISmuChannelUnitSetting channel;
        /// <summary>
        /// Kept as set, so it can exceed the last step after the step count shrinks; StepIndex
        /// clips it when read.
        /// </summary>
        private int stepIndex;

        public SmuSecondarySweepSetting(ISmuChannelUnitSetting channel)
        {
            // A missing secondary channel is an object whose IsNull is true, not a null reference.
            this.channel = Typesafe.ThrowForNull(channel);
        }

        public CommonSetting Common { get { return this.common; } }

        public ISmuChannelUnitSetting Channel { get { return this.channel; } set { this.channel = Typesafe.ThrowForNull(value); } }

        /// <summary>
        /// Only the number is kept and rewrapped as a FullScaleQualifiedDouble; a negative value
        /// becomes 0.
        /// </summary>
        public IQualifiedDouble HoldTime { get { return this.common.HoldTime; } set { this.common.HoldTime = new FullScaleQualifiedDouble(Math.Max(0.0, value.Value)); } }

        public int NumberOfSteps { get { return this.common.StepCount; } set { this.common.StepCount = Math.Min(Math.Max(1, value), MaximumStepCount); } }

        /// <summary>
        /// The requested count is kept while the channel is null, so setting a real channel again
        /// brings it back.
        /// </summary>
        public int StepCount { get { return this.channel.IsNull ? 1 : this.common.StepCount; } }

        /// <summary>
        /// The step being run, kept within 0 to StepCount - 1.
        /// </summary>
        public int StepIndex { get { return Math.Min(this.stepIndex, this.StepCount - 1); } set { this.stepIndex = Math.Max(0, value); } }

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SecondarySweepCommonEntry> xfer)
        {
            ISetReader set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);
            // Without the entry, every setting keeps its current value; a missing element below
            // leaves only that setting unchanged.
            if (set == null) return;
            IElementReader<IQualifiedDouble> hold = null;
            set.Get(xfer.Entry.HoldTime.ToString(), ref hold);
            // Values read pass through the setters, so they are clamped just as user input is.
            if (hold != null) this.HoldTime = hold.Read(new QualifiedDoubleValueParser());
            IElementReader<int> steps = null;
            set.Get(xfer.Entry.NumberOfSteps.ToString(), ref steps);
            if (steps != null) this.NumberOfSteps = steps.Read(new IntParser());
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SecondarySweepCommonEntry> xfer)
        {
            ISetWriter set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);
            IElementWriter<IQualifiedDouble> hold = null;
            set.Get(xfer.Entry.HoldTime.ToString(), ref hold);
            hold.Write(new QualifiedDoubleValueTextizer(), this.HoldTime);
            IElementWriter<int> steps = null;
            set.Get(xfer.Entry.NumberOfSteps.ToString(), ref steps);
            // The requested count is written, not StepCount, so a null channel does not lose it.
            steps.Write(new IntTextizer(), this.NumberOfSteps);
        }
    }
}
