// Stand-in for the instrument layer's Dsmplsetup command: a channel's direct sampling of Nos
// samples, Interval apart, the first at Delay + Interval after the armed event [s].
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Dsmplsetup : AsciiCommand
    {
        public Dsmplsetup() { }

        public Dsmplsetup(Channel channel) { this.Channel = channel; }

        public Channel Channel { get; set; }

        public double Interval { get; set; }

        public int Nos { get; set; }

        public double Delay { get; set; }
    }
}
