// Stand-in for the instrument layer's SmuVSweepRangePredicate: a swept voltage is output in the
// range holding both sweep ends.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVSweepRangePredicate : SmuVSpotRangePredicate
    {
        public SmuVSweepRangePredicate(SmuTraits traits, SmuVsRanging ranging, double start, double stop) : base(traits, ranging, start, stop) { }
    }
}
