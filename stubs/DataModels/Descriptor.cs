// Stand-in for the host's DataModels.Descriptor: a descriptor that is its name.
namespace Agilent.B1500.DataModels
{
    public class Descriptor : IDescriptor
    {
        private readonly string name;

        public Descriptor(string name) { this.name = name; }

        public string Name { get { return this.name; } }

        public override bool Equals(object obj)
        {
            IDescriptor x = obj as IDescriptor;
            return x != null && string.Equals(this.name, x.Name);
        }

        public override int GetHashCode() { return this.name == null ? 0 : this.name.GetHashCode(); }

        public override string ToString() { return this.name; }
    }
}
