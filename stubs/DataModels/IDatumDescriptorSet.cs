// Stand-in for the host's DataModels.IDatumDescriptorSet: the columns of a data stream, in order.
namespace Agilent.B1500.DataModels
{
    public interface IDatumDescriptorSet
    {
        int Count { get; }

        DatumDescriptor this[int index] { get; }
    }
}
