/*
 * Counts up to a fixed limit and then stops. Each Count call advances the index until it equals
 * the limit, and Completed is true exactly then. A negative limit becomes zero, so such a counter
 * starts completed. Clones copy the limit but restart at zero.
 */
using System;
using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class FiniteCounter : ICounter, ICloneable
    {
        private readonly int count;
        private int index;


        public FiniteCounter(int count) { this.count = Math.Max(0, count); this.index = 0; }
        protected FiniteCounter(FiniteCounter x) { this.count = x.count; this.index = 0; }


        object ICloneable.Clone() { return new FiniteCounter(this); }

        ICounter ICounter.Count() { if (this.index < this.count) this.index++; return this; }

        bool ICounter.Completed { get { return this.index == this.count; } }
    }
}
