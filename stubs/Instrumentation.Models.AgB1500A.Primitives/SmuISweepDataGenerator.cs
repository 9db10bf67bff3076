// Stand-in for the instrument layer's SmuISweepDataGenerator: the forced current of a swept
// channel at each step.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuISweepDataGenerator : SmuSweepDataGenerator
    {
        public SmuISweepDataGenerator(DatumDescriptor datum, SmuTraits traits, ISmuIsRangePredicate ranging, bool log, bool dual, double start, double stop, int count)
            : base(datum, i => ranging.Predicate(i).Resolution, log, dual, start, stop, count) { }
    }
}
