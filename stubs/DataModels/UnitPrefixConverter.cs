// Stand-in for the host's DataModels.UnitPrefixConverter: reads a number that may end in a metric
// prefix, e.g. "1m" = 0.001, "2.5u" = 2.5e-6, "3k" = 3000.
using System;
using System.Globalization;

namespace Agilent.B1500.DataModels
{
    public static class UnitPrefixConverter
    {
        private const string Prefixes = "afpnum kMGT";

        /// <summary>
        /// Throws FormatException for text that is not such a number (e.g. "I1").
        /// </summary>
        public static double ConvertToDouble(string text)
        {
            string s = (text ?? string.Empty).Trim().Replace('\u00B5', 'u');
            int prefix = s.Length > 1 ? Prefixes.IndexOf(s[s.Length - 1]) : -1;
            double value;
            if (prefix >= 0 && prefix != 6 && double.TryParse(s.Substring(0, s.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                // Dividing for the small prefixes keeps e.g. 2.5u exactly 2.5e-6.
                return prefix < 6 ? value / Math.Pow(10, 3 * (6 - prefix)) : value * Math.Pow(10, 3 * (prefix - 6));
            }
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
