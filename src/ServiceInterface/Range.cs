/*
 * Holds two corner samples, and compares, hashes and prints a range by those corners; the typed
 * properties and the explicit interface members return the same stored samples.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A range between two corners, equal to another range whose corners are equal. The default
    /// range has both corners at the default point, so it is empty.
    /// </summary>
    [Serializable]
    public class Range<TX, TY> : IRange<TX, TY>
    {
        private readonly Sample<TX, TY> minimum;
        private readonly Sample<TX, TY> maximum;

        public Range() : this(new Sample<TX, TY>(), new Sample<TX, TY>()) { }

        public Range(Sample<TX, TY> minimum, Sample<TX, TY> maximum) { this.minimum = minimum; this.maximum = maximum; }

        /// <summary>
        /// Builds new corner samples from the source's corners, so the copy does not hold the same
        /// corner objects as the source.
        /// </summary>
        public Range(Range<TX, TY> x) : this(new Sample<TX, TY>(x.minimum), new Sample<TX, TY>(x.maximum)) { }

        public Sample<TX, TY> Minimum { get { return this.minimum; } }

        public Sample<TX, TY> Maximum { get { return this.maximum; } }

        ISample<TX, TY> IRange<TX, TY>.Minimum { get { return this.minimum; } }

        ISample<TX, TY> IRange<TX, TY>.Maximum { get { return this.maximum; } }

        public override bool Equals(object obj)
        {
            Range<TX, TY> other = obj as Range<TX, TY>;
            // The static object.Equals accepts null corners and otherwise uses the corners' own
            // Equals.
            return other != null && Equals(this.minimum, other.minimum) && Equals(this.maximum, other.maximum);
        }

        public override int GetHashCode()
        {
            // A null corner hashes as 0; weighting the minimum by 31 gives a range and its swapped
            // corners different codes in most cases.
            return (this.minimum == null ? 0 : this.minimum.GetHashCode()) * 31 + (this.maximum == null ? 0 : this.maximum.GetHashCode());
        }

        public override string ToString() { return this.minimum + " - " + this.maximum; }
    }
}
