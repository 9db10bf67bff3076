// Stand-in for the host's Transport.IElementReader: reads one stored value through a parser.
namespace Agilent.B1500.Transport
{
    public interface IElementReader<T>
    {
        T Read(IParser<T> parser);
    }
}
