// Stand-in for the instrument layer's HsAdcType: the high-speed A/D converter.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class HsAdcType : AdcType
    {
        internal HsAdcType() { }
    }
}
