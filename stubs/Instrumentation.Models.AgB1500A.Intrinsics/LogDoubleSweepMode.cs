// Stand-in for the instrument layer's LogDoubleSweepMode: a log sweep there and back.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class LogDoubleSweepMode : LogSweepMode
    {
        internal LogDoubleSweepMode(int code) : base(code) { }
    }
}
