// Stand-in for the instrument layer's SmuVPulseSpotRangePredicate: a voltage pulse is output in
// the range holding its peak and its base.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVPulseSpotRangePredicate : SmuVSpotRangePredicate
    {
        public SmuVPulseSpotRangePredicate(SmuTraits traits, SmuVsRanging ranging, double pulseBase) : base(traits, ranging, pulseBase) { }
    }
}
