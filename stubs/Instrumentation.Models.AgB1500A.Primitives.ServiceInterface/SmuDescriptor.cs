// Stand-in for the instrument layer's SmuDescriptor: names an SMU and qualifies it by its channel
// number.
using System;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface
{
    public class SmuDescriptor : ISmuDescriptor, ICloneable
    {
        private readonly string name;
        private readonly int qualifier;

        public SmuDescriptor(string name, int qualifier)
        {
            this.name = name;
            this.qualifier = qualifier;
        }

        public string Name { get { return this.name; } }

        public int Qualifier { get { return this.qualifier; } }

        public object Clone() { return this.MemberwiseClone(); }
    }
}
