// Stand-in for the instrument layer's Fl command: a channel's filter switch.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Fl : AsciiCommand
    {
        public Fl() { }

        public Fl(Switch value, Channel channel) { this.Switch = value; this.Channel = channel; }

        public Switch Switch { get; set; }

        public Channel Channel { get; set; }
    }
}
