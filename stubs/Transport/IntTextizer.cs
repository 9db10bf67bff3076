// Stand-in for the host's Transport.IntTextizer: an integer in invariant culture.
using System.Globalization;

namespace Agilent.B1500.Transport
{
    public class IntTextizer : ITextizer<int>
    {
        public string Textize(int value) { return value.ToString(CultureInfo.InvariantCulture); }
    }
}
