/*
 * Holds one trace as fixed fields behind ITrace: its index, the range it was taken for and its
 * samples, plus one shared empty instance.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    [Serializable]
    public class CompactTrace<TX, TY> : ITrace<TX, TY>
    {
        /// <summary>
        /// Shared by every user; its zero-length array leaves no samples to change.
        /// </summary>
        public static readonly CompactTrace<TX, TY> Empty = new CompactTrace<TX, TY>(0, new Range<TX, TY>(), new Sample<TX, TY>[0]);

        private readonly int index;
        private readonly Range<TX, TY> range;
        private readonly Sample<TX, TY>[] samples;

        public CompactTrace(int index, Range<TX, TY> range, Sample<TX, TY>[] samples)
        {
            this.index = index;
            this.range = range;
            this.samples = samples;
        }

        public int Index { get { return this.index; } }

        public Range<TX, TY> Range { get { return this.range; } }

        /// <summary>
        /// Returns the stored array itself, so writes to its elements reach this trace.
        /// </summary>
        public Sample<TX, TY>[] Samples { get { return this.samples; } }
    }
}
