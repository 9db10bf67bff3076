// Stand-in for the instrument layer's AutoSweepAbortSwitch: whether a sweep stops at compliance.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public enum AutoSweepAbortSwitch
    {
        Off = 1,
        On = 2
    }
}
