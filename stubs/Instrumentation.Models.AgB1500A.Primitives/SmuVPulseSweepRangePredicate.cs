// Stand-in for the instrument layer's SmuVPulseSweepRangePredicate: a swept voltage pulse is
// output in the range holding its base and both sweep ends.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVPulseSweepRangePredicate : SmuVSpotRangePredicate
    {
        public SmuVPulseSweepRangePredicate(SmuTraits traits, SmuVsRanging ranging, double pulseBase, double start, double stop) : base(traits, ranging, pulseBase, start, stop) { }
    }
}
