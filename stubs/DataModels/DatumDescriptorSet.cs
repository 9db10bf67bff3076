// Stand-in for the host's DataModels.DatumDescriptorSet: the columns of a data stream, each name
// once; adding a name that is already there keeps the first.
using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
    public class DatumDescriptorSet : IDatumDescriptorSet
    {
        private readonly List<DatumDescriptor> items = new List<DatumDescriptor>();

        public DatumDescriptorSet(DatumDescriptor[] items)
        {
            foreach (DatumDescriptor item in items) { this.Add(item); }
        }

        public int Count { get { return this.items.Count; } }

        public DatumDescriptor this[int index] { get { return this.items[index]; } }

        public void Add(DatumDescriptor item)
        {
            if (!this.items.Exists(x => x.Name == item.Name)) { this.items.Add(item); }
        }
    }
}
