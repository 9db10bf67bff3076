// Stand-in for the instrument layer's Wm command: automatic sweep abort and the output after a
// sweep.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Wm : AsciiCommand
    {
        public AutoSweepAbortSwitch AutoSweepAbort { get; set; }

        public PostSweepOutput PostSweepOutput { get; set; }
    }
}
