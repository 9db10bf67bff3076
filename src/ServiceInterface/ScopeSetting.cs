using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The values of a display scope: X and Y data, their choices, units, scales, range and
    /// whether the range follows the data.
    /// </summary>
    public class ScopeSetting<TX, TY>
    {
        public Sample<IDescriptor, IDescriptor> Datum { get; set; }

        public Sample<IDescriptorSet, IDescriptorSet> Data { get; set; }

        public Sample<PhysicalUnit, PhysicalUnit> Unit { get; set; }

        public Sample<ScopeScale, ScopeScale> Scale { get; set; }

        public Range<TX, TY> Range { get; set; }

        public bool AutoRanging { get; set; }
    }
}
