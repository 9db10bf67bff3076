/*
 * Stores one X-Y pair in two mutable fields, with value equality and a hash that agree, so equal
 * samples hash alike as long as neither changes.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A mutable pair of X and Y, equal to another sample whose coordinates are equal.
    /// </summary>
    [Serializable]
    public class Sample<TX, TY> : ISample<TX, TY>
    {
        private TX x;
        private TY y;

        public Sample() { }

        public Sample(TX x, TY y) { this.x = x; this.y = y; }

        /// <summary>
        /// Copies the coordinates of another sample; a null argument fails when its x is read.
        /// </summary>
        public Sample(Sample<TX, TY> x) : this(x.x, x.y) { }

        public TX X { get { return this.x; } set { this.x = value; } }

        public TY Y { get { return this.y; } set { this.y = value; } }

        public override bool Equals(object obj)
        {
            Sample<TX, TY> other = obj as Sample<TX, TY>;
            // Static object.Equals makes two null coordinates match, and the as-cast also accepts
            // instances of subclasses.
            return other != null && Equals(this.x, other.x) && Equals(this.y, other.y);
        }

        public override int GetHashCode()
        {
            // Combines with factor 31, taking null as 0; for int coordinates 2 and 5 this gives
            // 2*31+5 = 67.
            return (this.x == null ? 0 : this.x.GetHashCode()) * 31 + (this.y == null ? 0 : this.y.GetHashCode());
        }

        /// <summary>
        /// Prints e.g. (1, 2); a null coordinate concatenates as empty text, giving (, ).
        /// </summary>
        public override string ToString() { return "(" + this.x + ", " + this.y + ")"; }
    }
}
