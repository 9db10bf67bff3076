// Stand-in for the host's DataModels.IDescriptorSet: an ordered list of descriptors.
using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
    public interface IDescriptorSet : IEnumerable<IDescriptor>
    {
        int Count { get; }

        IDescriptor this[int index] { get; }
    }
}
