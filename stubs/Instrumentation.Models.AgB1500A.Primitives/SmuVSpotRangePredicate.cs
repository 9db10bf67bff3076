// Stand-in for the instrument layer's SmuVSpotRangePredicate: a voltage is output in the range
// holding it. Subclasses also hold fixed values (sweep ends, pulse base) in the same range.
using System;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVSpotRangePredicate : ISmuVsRangePredicate
    {
        private readonly SmuTraits traits;
        private readonly SmuVsRanging ranging;
        private readonly double[] held;

        public SmuVSpotRangePredicate(SmuTraits traits, SmuVsRanging ranging) : this(traits, ranging, new double[0]) { }

        protected SmuVSpotRangePredicate(SmuTraits traits, SmuVsRanging ranging, params double[] held)
        {
            this.traits = traits;
            this.ranging = ranging;
            this.held = held;
        }

        public SmuVsRange Predicate(double value)
        {
            return this.traits.GetVsRange(this.ranging, this.held.Aggregate(Math.Abs(value), (m, v) => Math.Max(m, Math.Abs(v))));
        }
    }
}
