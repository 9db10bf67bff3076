// Stand-in for the instrument layer's SmuIPulseSpotRangePredicate: a current pulse is output in
// the pulsed range holding its peak and its base.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuIPulseSpotRangePredicate : SmuISpotRangePredicate
    {
        public SmuIPulseSpotRangePredicate(SmuTraits traits, SmuIsRanging ranging, double pulseBase) : base(traits, ranging, true, pulseBase) { }
    }
}
