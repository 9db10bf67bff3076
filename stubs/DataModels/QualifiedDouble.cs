// Stand-in for the host's DataModels.QualifiedDouble: a value kept rounded to its resolution.
using System;

namespace Agilent.B1500.DataModels
{
    public class QualifiedDouble : IQualifiedDouble
    {
        private readonly int digits;
        private readonly double resolution;
        private readonly ValidityQualifier qualifier;
        private double value;

        /// <summary>
        /// A resolution of zero or less, or a non-finite one, keeps the value as given.
        /// </summary>
        public QualifiedDouble(double value, int digits, double resolution, ValidityQualifier qualifier)
        {
            this.digits = digits;
            this.resolution = resolution;
            this.qualifier = qualifier;
            this.Value = value;
        }

        public double Value
        {
            get { return this.value; }
            set { this.value = Round(value, this.resolution); }
        }

        public double Resolution { get { return this.resolution; } }

        public ValidityQualifier Qualifier { get { return this.qualifier; } }

        public object Clone() { return this.MemberwiseClone(); }

        public int CompareTo(object obj) { return this.value.CompareTo(((IQualifiedDouble)obj).Value); }

        public override bool Equals(object obj)
        {
            IQualifiedDouble x = obj as IQualifiedDouble;
            return x != null && this.value.Equals(x.Value);
        }

        public override int GetHashCode() { return this.value.GetHashCode(); }

        public override string ToString() { return this.value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }

        private static double Round(double value, double resolution)
        {
            if (!(resolution > 0) || double.IsInfinity(resolution) || double.IsNaN(value) || double.IsInfinity(value)) { return value; }
            // Rounded through the decimal count of the resolution, so 0.1 with 1e-3 stays 0.1.
            double rounded = Math.Round(value / resolution) * resolution;
            int decimals = (int)Math.Ceiling(-Math.Log10(resolution));
            return (decimals > 0 && decimals <= 15) ? Math.Round(rounded, decimals) : rounded;
        }
    }
}
