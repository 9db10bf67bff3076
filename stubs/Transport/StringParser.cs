// Stand-in for the host's Transport.StringParser: the stored text as it is.
namespace Agilent.B1500.Transport
{
    public class StringParser : IParser<string>
    {
        public string Parse(string value) { return value; }
    }
}
