// Stand-in for the instrument layer's SmuVsRange: an SMU voltage source range [V].
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuVsRange : SmuRange
    {
        public SmuVsRange(double nominalValue, double absMaxValue, double resolution) : base(nominalValue, absMaxValue, resolution) { }
    }
}
