// Stand-in for the host's Transport.IElementWriter: stores one value through a textizer.
namespace Agilent.B1500.Transport
{
    public interface IElementWriter<T>
    {
        void Write(ITextizer<T> textizer, T value);
    }
}
