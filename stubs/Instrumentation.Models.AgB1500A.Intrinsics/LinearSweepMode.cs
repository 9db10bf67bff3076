// Stand-in for the instrument layer's LinearSweepMode: a sweep in equal steps.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public class LinearSweepMode : SweepMode
    {
        internal LinearSweepMode(int code) : base(code) { }
    }
}
