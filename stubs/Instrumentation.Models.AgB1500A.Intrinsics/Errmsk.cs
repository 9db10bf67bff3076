// Stand-in for the instrument layer's Errmsk command: an error code to mask and how errors are
// reported.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Errmsk : AsciiCommand
    {
        public Errmsk() { }

        public Errmsk(int code) { this.ErrorCode = new ErrorCode(code); }

        public enum ErrorReports
        {
            None = 0,
            Enabled = 1,
            OutagePerEvent = 2
        }

        public ErrorCode ErrorCode { get; set; }

        public ErrorReports ErrorReport { get; set; }
    }
}
