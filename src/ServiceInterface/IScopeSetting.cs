using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface IScopeSetting<TX, TY>
    {
        /// <summary>
        /// Setting the X and Y data may change the range and the units to suit them.
        /// </summary>
        Sample<IDescriptor, IDescriptor> Datum { get; set; }

        Sample<IDescriptorSet, IDescriptorSet> Data { get; }

        Sample<PhysicalUnit, PhysicalUnit> Unit { get; }

        Sample<ScopeScale, ScopeScale> Scale { get; set; }

        Range<TX, TY> Range { get; set; }
    }
}
