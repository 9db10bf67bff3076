// Stand-in for the host's Transport.IntParser: an integer in invariant culture.
using System.Globalization;

namespace Agilent.B1500.Transport
{
    public class IntParser : IParser<int>
    {
        public int Parse(string value) { return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture); }
    }
}
