// Stand-in for the instrument layer's ISmuDescriptor: an SMU description whose qualifier (the
// channel number) identifies the unit in a mainframe.
namespace Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface
{
    public interface ISmuDescriptor
    {
        int Qualifier { get; }
    }
}
