// Stand-in for the instrument layer's ISmuVsRangePredicate: tells the voltage range a source value
// is output in.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public interface ISmuVsRangePredicate
    {
        SmuVsRange Predicate(double value);
    }
}
