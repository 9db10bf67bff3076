// Stand-in for the instrument layer's Rv command: a channel's voltage measurement ranging.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Rv : AsciiCommand
    {
        public Channel Channel { get; set; }

        public SmuVmRanging Ranging { get; set; }
    }
}
