// Stand-in for the host's Transport.ICollectionWriter: appends items to a stored list.
namespace Agilent.B1500.Transport
{
    public interface ICollectionWriter
    {
        /// <summary>
        /// Appends a new item set named itemName.
        /// </summary>
        void Get(string itemName, ref ISetWriter item);

        /// <summary>
        /// Appends one item a value.
        /// </summary>
        void Write<T>(ITextizer<T> textizer, T[] values);
    }
}
