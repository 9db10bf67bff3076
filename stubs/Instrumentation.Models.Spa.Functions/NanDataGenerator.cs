// Stand-in for the instrument layer's NanDataGenerator: a column of invalid NaN values, to be
// filled in by computation later.
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Instrumentation.Models.Spa.Functions
{
    public class NanDataGenerator : ChannelDataGenerator
    {
        public NanDataGenerator(DatumDescriptor datum) : base(datum) { }

        public override IQualifiedDouble Generate(int index) { return FullScaleQualifiedDouble.Create(double.NaN, false); }
    }
}
