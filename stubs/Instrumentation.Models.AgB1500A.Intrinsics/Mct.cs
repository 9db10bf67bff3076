// Stand-in for the instrument layer's Mct command: hold time and step period of staircase
// measurements [s]; a period of 0 is automatic.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Mct : AsciiCommand
    {
        public double HoldTime { get; set; }

        public double Period { get; set; }
    }
}
