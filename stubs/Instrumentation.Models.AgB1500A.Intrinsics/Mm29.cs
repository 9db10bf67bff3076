// Stand-in for the instrument layer's Mm29 command: staircase sweep measurement of the given
// channels.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mm29 : AsciiCommand
    {
        public ChannelCollection Channels { get; set; }
    }
}
