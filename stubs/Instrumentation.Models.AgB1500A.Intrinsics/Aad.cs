// Stand-in for the instrument layer's Aad command: the A/D converter a channel measures with.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Aad : AsciiCommand
    {
        public Channel Channel { get; set; }

        public AdcType AdcType { get; set; }
    }
}
