// Stand-in for the instrument layer's ErrorCode: an instrument error number.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public struct ErrorCode
    {
        private readonly int code;

        public ErrorCode(int code) { this.code = code; }

        public override string ToString() { return this.code.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
