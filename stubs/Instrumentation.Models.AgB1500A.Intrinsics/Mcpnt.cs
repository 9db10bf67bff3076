// Stand-in for the instrument layer's Mcpnt command: a channel's pulse delay and width [s].
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mcpnt : AsciiCommand
    {
        public Channel Channel { get; set; }

        public double Delay { get; set; }

        public double Duration { get; set; }
    }
}
