// Stand-in for the host's Transport.BoolParser: "True" or "False", in any case.
namespace Agilent.B1500.Transport
{
    public class BoolParser : IParser<bool>
    {
        public bool Parse(string value) { return bool.Parse(value.Trim()); }
    }
}
