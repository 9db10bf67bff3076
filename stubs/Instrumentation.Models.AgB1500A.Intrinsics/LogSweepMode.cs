// Stand-in for the instrument layer's LogSweepMode: a sweep in equal ratios.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public class LogSweepMode : SweepMode
    {
        internal LogSweepMode(int code) : base(code) { }
    }
}
