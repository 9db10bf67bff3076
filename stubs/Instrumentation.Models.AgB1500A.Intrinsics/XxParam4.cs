// Stand-in for the instrument layer's XxParam4 command: an extended-mode speed-control setting.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class XxParam4 : AsciiCommand
    {
        public XxParam4() { }

        public XxParam4(Mode value) { this.Value = value; }

        public enum Mode
        {
            Unconditional = 0,
            Off = 1,
            Initial = 2
        }

        public Mode Value { get; set; }
    }
}
