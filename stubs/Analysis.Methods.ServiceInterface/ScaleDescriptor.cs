// Stand-in for the host's scale descriptors' base: how an axis maps values to positions.
namespace Agilent.B1500.Analysis.Methods.ServiceInterface
{
    public abstract class ScaleDescriptor
    {
    }
}
