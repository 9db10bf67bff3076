// Stand-in for the host's Transport.DoubleTextizer: a floating-point number in invariant culture,
// written so that it parses back to the same value.
using System.Globalization;

namespace Agilent.B1500.Transport
{
    public class DoubleTextizer : ITextizer<double>
    {
        public string Textize(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }
    }
}
