// Stand-in for the AttrTools helpers that write quantities with metric prefixes and units, e.g.
// 10u.Micro().Second() = 1e-5 (seconds).
namespace AttrTools
{
    public static class MetricExtensions
    {
        public static double Micro(this uint value) { return value / 1e6; }

        public static double Milli(this int value) { return value / 1e3; }

        /// <summary>
        /// The value in seconds, the base unit, as it is.
        /// </summary>
        public static double Second(this double value) { return value; }
    }
}
