// Stand-in for the instrument layer's SmuIPulseSweepRangePredicate: a swept current pulse is
// output in the pulsed range holding its base and both sweep ends.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuIPulseSweepRangePredicate : SmuISpotRangePredicate
    {
        public SmuIPulseSweepRangePredicate(SmuTraits traits, SmuIsRanging ranging, double pulseBase, double start, double stop) : base(traits, ranging, true, pulseBase, start, stop) { }
    }
}
