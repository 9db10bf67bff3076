// Stand-in for the instrument layer's Ri command: a channel's current measurement ranging.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Ri : AsciiCommand
    {
        public Channel Channel { get; set; }

        public SmuImRanging Ranging { get; set; }
    }
}
