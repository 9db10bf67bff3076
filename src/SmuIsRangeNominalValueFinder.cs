namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;

    /// <summary>
    /// Finds the nominal value of the SMU current source range that holds a value; the twin of
    /// SmuVsRangeNominalValueFinder.
    /// </summary>
    public static class SmuIsRangeNominalValueFinder
    {
        public static double Find(SmuTraits traits, double value)
        {
            try
            {
                value = Math.Abs(value);
                var range = Typesafe.ThrowForNull(traits).GetIsRange(SmuIsRanging.IsAuto, value);
                // Above the nominal value, the next range up holds it.
                if (range.NominalValue < value)
                {
                    range = traits.GetIsRange(SmuIsRanging.IsAuto, value + (range.AbsMaxValue - range.NominalValue));
                }
                return range.NominalValue;
            }
            catch
            {
                return value;
            }
        }
    }
}
