// Stand-in for the host's Transport.DoubleParser: a floating-point number in invariant culture.
using System.Globalization;

namespace Agilent.B1500.Transport
{
    public class DoubleParser : IParser<double>
    {
        public double Parse(string value) { return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture); }
    }
}
