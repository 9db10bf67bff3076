// Stand-in for the instrument layer's MbrIntegralAsciiCommandParameter: a command parameter sent as
// its integer code.
namespace Agilent.B1500.Instrumentation.Models.Generic.Intrinsics
{
    public abstract class MbrIntegralAsciiCommandParameter
    {
        private readonly int code;

        protected MbrIntegralAsciiCommandParameter(int code) { this.code = code; }

        public int Code { get { return this.code; } }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == this.GetType() && ((MbrIntegralAsciiCommandParameter)obj).code == this.code;
        }

        public override int GetHashCode() { return this.code; }

        public override string ToString() { return this.code.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
