// Stand-in for the host's DataModels.PhysicalUnit: a unit symbol such as V, A, s or V/A, parsed and
// printed as text.
using System;

namespace Agilent.B1500.DataModels
{
    public class PhysicalUnit
    {
        public static readonly PhysicalUnit None = new PhysicalUnit(string.Empty);

        private readonly string symbol;

        private PhysicalUnit(string symbol) { this.symbol = symbol; }

        /// <summary>
        /// Empty text is no unit; a symbol holds letters, digits and the signs / * ^ . - only.
        /// </summary>
        public static PhysicalUnit Parse(string text)
        {
            if (text == null) { throw new ArgumentNullException("text"); }
            string symbol = text.Trim();
            foreach (char c in symbol)
            {
                if (!char.IsLetterOrDigit(c) && "/*^.-".IndexOf(c) < 0)
                {
                    throw new FormatException("'" + text + "' is not a physical unit.");
                }
            }
            return symbol.Length == 0 ? None : new PhysicalUnit(symbol);
        }

        public override bool Equals(object obj)
        {
            PhysicalUnit x = obj as PhysicalUnit;
            return x != null && x.symbol == this.symbol;
        }

        public override int GetHashCode() { return this.symbol.GetHashCode(); }

        public override string ToString() { return this.symbol; }
    }
}
