// Stand-in for the instrument layer's Dsmplarm command: arms a channel's direct sampling on the
// EventCount-th step of the next measurement; 0 disarms.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Dsmplarm : AsciiCommand
    {
        public Dsmplarm() { }

        public Dsmplarm(Channel channel) { this.Channel = channel; }

        public Channel Channel { get; set; }

        public int EventCount { get; set; }
    }
}
