// Stand-in for the instrument layer's XxParam3 command: an extended-mode data-ready setting.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class XxParam3 : AsciiCommand
    {
        public XxParam3() { }

        public XxParam3(Mode value) { this.Value = value; }

        public enum Mode
        {
            Grid = 0,
            WarmUp = 1,
            Handshake = 2
        }

        public Mode Value { get; set; }
    }
}
