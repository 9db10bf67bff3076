// Stand-in for the instrument layer's Mcpws command: sweep mode and step count of pulsed sweeps.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mcpws : AsciiCommand
    {
        public SweepMode Mode { get; set; }

        public int NumOfStep { get; set; }
    }
}
