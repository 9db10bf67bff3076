// Stand-in for the instrument layer's AdcType: the kind of A/D converter a channel measures with.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class AdcType
    {
        public static readonly AdcType HsAdc = new HsAdcType();

        public override string ToString() { return this.GetType().Name; }
    }
}
