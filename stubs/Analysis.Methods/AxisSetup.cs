// Stand-in for the host's Analysis.Methods.AxisSetup: the data column an axis shows and its scale.
using Agilent.B1500.Analysis.Methods.ServiceInterface;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Analysis.Methods
{
    public class AxisSetup
    {
        public AxisSetup() { this.ScaleType = new LinearScaleDescriptor(); }

        public DatumDescriptor Descriptor { get; set; }

        public ScaleDescriptor ScaleType { get; set; }
    }
}
