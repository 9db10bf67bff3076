// Stand-in for the host's DataModels.IDescriptor: a named item, equal to another of the same name.
namespace Agilent.B1500.DataModels
{
    public interface IDescriptor
    {
        string Name { get; }
    }
}
