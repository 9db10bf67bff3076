// Stand-in for the instrument layer's Wnx command: a channel's staircase source, swept from Start
// to Stop (a constant when they are equal) with a compliance. Staircase names the Voltage mode.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Wnx : AsciiCommand
    {
        public enum OutputModes
        {
            Voltage = 1,
            Negative = 2,
            Staircase = Voltage
        }

        public Channel Channel { get; set; }

        public OutputModes OutputMode { get; set; }

        public int RangingCode { get; set; }

        public double Start { get; set; }

        public double Stop { get; set; }

        public double Compliance { get; set; }

        public double PowerCompliance { get; set; }

        public int OutputNumber { get; set; }
    }
}
