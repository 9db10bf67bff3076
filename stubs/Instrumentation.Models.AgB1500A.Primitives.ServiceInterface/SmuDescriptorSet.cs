// Stand-in for the instrument layer's SmuDescriptorSet: the SMUs of a configuration in channel
// order.
using System.Collections.Generic;
using System.Linq;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface
{
    public class SmuDescriptorSet
    {
        private readonly SmuDescriptor[] items;

        public SmuDescriptorSet(IEnumerable<SmuDescriptor> items) { this.items = items.ToArray(); }

        public int Count { get { return this.items.Length; } }

        public SmuDescriptor this[int index] { get { return this.items[index]; } }
    }
}
