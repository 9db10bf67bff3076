// Stand-in for the instrument layer's Mcpt command: hold time, pulse period and measurement delay
// of pulsed measurements [s]; a period of 0 is automatic.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mcpt : AsciiCommand
    {
        public double Hold { get; set; }

        public double Period { get; set; }

        public double MeasurementDelay { get; set; }
    }
}
