// Stand-in for the instrument layer's Ssrx command: a channel's series-resistor switch.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Ssrx : AsciiCommand
    {
        public Ssrx() { }

        public Ssrx(Channel channel, Switch value) { this.Channel = channel; this.Switch = value; }

        public Channel Channel { get; set; }

        public Switch Switch { get; set; }
    }
}
