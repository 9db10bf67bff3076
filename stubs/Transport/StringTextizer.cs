// Stand-in for the host's Transport.StringTextizer: the text as it is; null is stored as empty.
namespace Agilent.B1500.Transport
{
    public class StringTextizer : ITextizer<string>
    {
        public string Textize(string value) { return value ?? string.Empty; }
    }
}
