// Stand-in for the instrument layer's Mcws command: sweep mode and step count of staircase sweeps.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mcws : AsciiCommand
    {
        public SweepMode Mode { get; set; }

        public int NumOfStep { get; set; }
    }
}
