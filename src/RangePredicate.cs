using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides an implementation of <b>IRangePredicate</b> which uses the specific predicating.
    /// </summary>
    public class RangePredicate<TKey, TX, TY> : IRangePredicate<TKey, TX, TY>
    {
        /// <summary>
        /// All decisions are delegated to this delegate, which may modify the range and unit it
        /// receives.
        /// </summary>
        private readonly RangePredicating<TKey, TX, TY> predicating;

        /// <summary>
        /// Initializes a new instance of <b>RangePredicate</b> class with the inital argument.
        /// </summary>
        /// <param name="predicating">The <see cref="RangePredicating{TKey,TX,TY}"/> which is defined externally.</param>
        public RangePredicate(RangePredicating<TKey, TX, TY> predicating)
        {
            // A null delegate is rejected here, so Predicate never has to check it before
            // invoking.
            this.predicating = Typesafe.ThrowForNull(predicating);
        }

        /// <summary>
        /// Determines if the given range is safe to store or the sample unit or not. The determination process will be
        /// performed with <b>predicating</b> statements passed as constructor.
        /// </summary>
        /// <param name="key">The specific argument of the context.</param>
        /// <param name="range">The range to be examined. It can be adjusted by the invocation of <b>predicating</b>.</param>
        /// <param name="unit">The sample unit to be examined. It can be adjusted by the invocation of <b>predicating</b>.</param>
        /// <returns>True when the given data are allowed to store. otherwise false.</returns>
        public bool Predicate(TKey key, ref Range<TX, TY> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
        {
            // The ref arguments pass straight through, so any change the delegate makes to range
            // or unit reaches the caller.
            return predicating(key, ref range, ref unit);
        }
    }
}
