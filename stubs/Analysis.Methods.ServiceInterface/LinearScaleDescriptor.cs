// Stand-in for the host's Analysis.Methods.ServiceInterface.LinearScaleDescriptor: a linear axis.
namespace Agilent.B1500.Analysis.Methods.ServiceInterface
{
    public class LinearScaleDescriptor : ScaleDescriptor
    {
    }
}
