// Stand-in for the host's Analysis.Methods.ServiceInterface.CommonLogScaleDescriptor: a base-10
// logarithmic axis.
namespace Agilent.B1500.Analysis.Methods.ServiceInterface
{
    public class CommonLogScaleDescriptor : ScaleDescriptor
    {
    }
}
