// Stand-in for the host's DataModels.DescriptorSet: descriptors in the order they were added.
using System.Collections;
using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
    public class DescriptorSet : IDescriptorSet
    {
        private readonly List<IDescriptor> items = new List<IDescriptor>();

        public int Count { get { return this.items.Count; } }

        public IDescriptor this[int index] { get { return this.items[index]; } }

        public void Add(IDescriptor item) { this.items.Add(item); }

        public IEnumerator<IDescriptor> GetEnumerator() { return this.items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
    }
}
