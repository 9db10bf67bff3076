// Stand-in for the instrument layer's Mm28 command: pulsed sweep measurement of the given channels.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mm28 : AsciiCommand
    {
        public ChannelCollection Channels { get; set; }
    }
}
