// Stand-in for the host's Transport.ISetWriter: writes a named set of a parameter tree; an entry
// is created, or reused when it is already there.
namespace Agilent.B1500.Transport
{
    public interface ISetWriter
    {
        void Get(string name, ref ISetWriter set);

        void Get<T>(string name, ref IElementWriter<T> element);

        void Get(string name, ref ICollectionWriter collection);
    }
}
