// Stand-in for the instrument layer's SmuIBiasDataGenerator: the forced constant current of a bias
// channel (a one-point sweep), the same at every step.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuIBiasDataGenerator : SmuISweepDataGenerator
    {
        public SmuIBiasDataGenerator(DatumDescriptor datum, SmuTraits traits, ISmuIsRangePredicate ranging, double value)
            : base(datum, traits, ranging, false, false, value, value, 1) { }
    }
}
