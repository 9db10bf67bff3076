// Stand-in for the instrument layer's Sovc command: a channel's output voltage comparison [V];
// 0 is off.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Sovc : AsciiCommand
    {
        public Sovc() { }

        public Sovc(Channel channel, double voltage) { this.Channel = channel; this.Voltage = voltage; }

        public Channel Channel { get; set; }

        public double Voltage { get; set; }
    }
}
