// Stand-in for the instrument layer's SmuVSweepDataGenerator: the forced voltage of a swept
// channel at each step.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVSweepDataGenerator : SmuSweepDataGenerator
    {
        public SmuVSweepDataGenerator(DatumDescriptor datum, SmuTraits traits, ISmuVsRangePredicate ranging, bool log, bool dual, double start, double stop, int count)
            : base(datum, v => ranging.Predicate(v).Resolution, log, dual, start, stop, count) { }
    }
}
