// Stand-in for the instrument layer's SmuVBiasDataGenerator: the forced constant voltage of a bias
// channel (a one-point sweep), the same at every step.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuVBiasDataGenerator : SmuVSweepDataGenerator
    {
        public SmuVBiasDataGenerator(DatumDescriptor datum, SmuTraits traits, ISmuVsRangePredicate ranging, double value)
            : base(datum, traits, ranging, false, false, value, value, 1) { }
    }
}
