using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides an implementation of <b>IRangePredicate</b> which uses the rejecting predicating.
    /// </summary>
    public class NullRangePredicate<TKey, TX, TY> : IRangePredicate<TKey, TX, TY>
    {
        /// <summary>
        /// Returns false.
        /// </summary>
        /// <param name="key">The object which is never used.</param>
        /// <param name="range">The <i>[in, out]</i> range which is never used.</param>
        /// <param name="unit">The <i>[in, out]</i> sample unit which is never used.</param>
        /// <returns>False.</returns>
        public bool Predicate(TKey key, ref Range<TX, TY> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
        {
            // Because this always returns false, every range and sample unit is rejected, and
            // range and unit are left unchanged.
            return false;
        }
    }
}
