// Stand-in for the instrument layer's Mcpwnx command: a channel's pulsed source, pulsing from
// PulseBase to a peak swept from Start to Stop. Vforce names the Voltage mode, PulsedSweep the
// Negative (current) mode.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mcpwnx : AsciiCommand
    {
        public enum OutputModes
        {
            Voltage = 1,
            Negative = 2,
            Vforce = Voltage,
            PulsedSweep = Negative
        }

        public Channel Channel { get; set; }

        public OutputModes OutputMode { get; set; }

        public int RangingCode { get; set; }

        public double PulseBase { get; set; }

        public double Start { get; set; }

        public double Stop { get; set; }

        public double Compliance { get; set; }

        public double PowerCompliance { get; set; }

        public int OutputOrder { get; set; }
    }
}
