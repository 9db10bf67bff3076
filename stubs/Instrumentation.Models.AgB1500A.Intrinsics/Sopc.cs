// Stand-in for the instrument layer's Sopc command: a channel's power compliance [W]; 0 is off.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Sopc : AsciiCommand
    {
        public Sopc() { }

        public Sopc(Channel channel, double power) { this.Channel = channel; this.Power = power; }

        public Channel Channel { get; set; }

        public double Power { get; set; }
    }
}
