// Stand-in for the host's Transport.ISetReader: reads a named set of a stored parameter tree; an
// entry that is not there reads as null.
namespace Agilent.B1500.Transport
{
    public interface ISetReader
    {
        void Get(string name, ref ISetReader set);

        void Get<T>(string name, ref IElementReader<T> element);

        void Get(string name, ref ICollectionReader collection);
    }
}
