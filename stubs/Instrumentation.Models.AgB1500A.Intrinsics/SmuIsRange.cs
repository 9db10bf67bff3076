// Stand-in for the instrument layer's SmuIsRange: an SMU current source range [A].
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuIsRange : SmuRange
    {
        public SmuIsRange(double nominalValue, double absMaxValue, double resolution) : base(nominalValue, absMaxValue, resolution) { }
    }
}
