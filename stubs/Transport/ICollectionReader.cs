// Stand-in for the host's Transport.ICollectionReader: reads the items of a stored list, as sets or
// as values.
namespace Agilent.B1500.Transport
{
    public interface ICollectionReader
    {
        int ItemCount { get; }

        /// <summary>
        /// An index out of range gives null.
        /// </summary>
        void Get(int index, ref ISetReader item);

        /// <summary>
        /// Replaces values with the parsed items, one a value.
        /// </summary>
        void Read<T>(IParser<T> parser, ref T[] values);
    }
}
