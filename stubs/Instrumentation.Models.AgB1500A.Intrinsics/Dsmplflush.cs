// Stand-in for the instrument layer's Dsmplflush command: drops a channel's sampled data.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Dsmplflush : AsciiCommand
    {
        public Dsmplflush() { }

        public Dsmplflush(Channel channel) { this.Channel = channel; }

        public Channel Channel { get; set; }
    }
}
