// Stand-in for the instrument layer's SmuISpotRangePredicate: a current is output in the range
// holding it. The pulse subclasses use the pulsed ranges and also hold the pulse base (and sweep
// ends) in the same range.
using System;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuISpotRangePredicate : ISmuIsRangePredicate
    {
        private readonly SmuTraits traits;
        private readonly SmuIsRanging ranging;
        private readonly bool pulsed;
        private readonly double[] held;

        public SmuISpotRangePredicate(SmuTraits traits, SmuIsRanging ranging) : this(traits, ranging, false, new double[0]) { }

        protected SmuISpotRangePredicate(SmuTraits traits, SmuIsRanging ranging, bool pulsed, params double[] held)
        {
            this.traits = traits;
            this.ranging = ranging;
            this.pulsed = pulsed;
            this.held = held;
        }

        public SmuIsRange Predicate(double value)
        {
            double max = this.held.Aggregate(Math.Abs(value), (m, v) => Math.Max(m, Math.Abs(v)));
            return this.pulsed ? this.traits.GetPulsedIsRange(this.ranging, max) : this.traits.GetIsRange(this.ranging, max);
        }
    }
}
