/*
 * Maps a value to the nominal value of the auto-ranged SMU voltage-source range that covers its
 * magnitude, and returns the magnitude itself when any step of the lookup fails.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;

    /// <summary>
    /// SMU ソース測定レンジの公称値を得る。
    /// </summary>
    public static class SmuVsRangeNominalValueFinder
    {
        /// <summary>
        /// SMU ソース測定レンジの公称値を得る。
        /// </summary>
        /// <param name="traits">SMU 特性。</param>
        /// <param name="value">指定された値。</param>
        /// <returns>公称値。</returns>
        public static double Find(SmuTraits traits, double value)
        {
            try
            {
                value = Math.Abs(value);

                var range = Typesafe.ThrowForNull(traits).GetVsRange(SmuVsRanging.VsAuto, value);

                if (range.NominalValue < value)
                {
                    // When the first range's nominal value is below the value, the lookup is
                    // repeated with the gap AbsMaxValue minus NominalValue added; say value 3,
                    // nominal 2 and AbsMax 2.2 retry with 3.2.
                    range = traits.GetVsRange(SmuVsRanging.VsAuto, value + (range.AbsMaxValue - range.NominalValue));
                }

                return range.NominalValue;
            }
            catch
            {
                // value has already been made absolute by this point, so an input of -3 returns 3
                // when the lookup throws.
                return value;
            }
        }
    }
}
