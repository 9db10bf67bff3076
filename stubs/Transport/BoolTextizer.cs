// Stand-in for the host's Transport.BoolTextizer: "True" or "False".
namespace Agilent.B1500.Transport
{
    public class BoolTextizer : ITextizer<bool>
    {
        public string Textize(bool value) { return value.ToString(); }
    }
}
