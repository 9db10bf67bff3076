// Stand-in for the host's Transport.ITextizer: turns a value into the text that is stored.
namespace Agilent.B1500.Transport
{
    public interface ITextizer<T>
    {
        string Textize(T value);
    }
}
