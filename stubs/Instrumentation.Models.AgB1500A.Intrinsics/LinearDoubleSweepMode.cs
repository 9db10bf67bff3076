// Stand-in for the instrument layer's LinearDoubleSweepMode: a linear sweep there and back.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class LinearDoubleSweepMode : LinearSweepMode
    {
        internal LinearDoubleSweepMode(int code) : base(code) { }
    }
}
