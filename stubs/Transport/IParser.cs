// Stand-in for the host's Transport.IParser: turns a stored text into a value.
namespace Agilent.B1500.Transport
{
    public interface IParser<T>
    {
        T Parse(string value);
    }
}
