/*
 * Answers the arming questions of the direct-sampling common setting from a primary and a
 * secondary sweep setting. It reports which step is current, which event and step counts are
 * valid, and which interlaced sample index an event count maps to. It holds only the two settings
 * and reads them on each call.
 */
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public sealed class SmuDirectSamplingTriggerOperator : ISmuDirectSamplingTriggerOperator
    {
        #region Fields

        private SmuPrimarySweepSetting primary;
        private SmuSecondarySweepSetting secondary;

        #endregion

        #region Constructors

        public SmuDirectSamplingTriggerOperator(SmuPrimarySweepSetting primary, SmuSecondarySweepSetting secondary)
        {
            this.primary = Typesafe.ThrowForNull(primary);
            this.secondary = Typesafe.ThrowForNull(secondary);
        }

        #endregion

        #region Methods

        public int StepIndex
        {
            get { return this.secondary.StepIndex; }
        }

        public int DuplexStepIndex
        {
            // Counts every duplex pass of the earlier secondary steps: with 2 passes, step 3 and
            // pass 1, the result is 2 × 3 + 1 = 7.
            get { return this.primary.Duplex.Count * this.secondary.StepIndex + this.primary.Duplex.Index; }
        }

        public bool TestArmingEventCount(int value)
        {
            // Unlike the clip, this test does not check for a missing primary channel.
            return 0 < value && value <= this.primary.InterlacedStepCount;
        }

        public int ClipArmingEventCount(int value)
        {
            // The count is clipped to the range 1 to the primary interlaced step count, as the test
            // and the last count take it, or fixed at 1 when there is no primary channel.
            return Math.Min(Math.Max(1, value), this.primary.Channel.IsNull ? 1 : this.primary.InterlacedStepCount);
        }

        public int GetLastArmingEventCount()
        {
            return this.primary.Channel.IsNull ? 1 : this.primary.InterlacedStepCount;
        }

        public int ClipArmingStepCount(int value)
        {
            // Allows 0, the EACH sentinel of the common setting, and caps at the secondary step
            // count, or at 1 without a secondary channel; 10 with 4 steps gives 4.
            return Math.Min(Math.Max(0, value), this.secondary.Channel.IsNull ? 1 : this.secondary.Common.StepCount);
        }

        public int GetInterlacedIndex(int index)
        {
            // Uses a default range and offset 0 to map a 0-based sample number to its interlaced
            // index.
            var setting = new RetrievalSetting(this.primary, this.secondary, default(Range<double, double>), false);
            var predicate = Interlace.PredicateDirectionalOffset(true, setting);

            return Interlace.Index(0, predicate, setting.SampleIndexGain, index); // Offset zero.
        }

        #endregion
    }
}
