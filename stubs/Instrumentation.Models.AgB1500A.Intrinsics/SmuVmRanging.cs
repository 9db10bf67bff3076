// Stand-in for the instrument layer's SmuVmRanging: the ranging of an SMU's voltage measurement.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuVmRanging : SmuRanging
    {
        public static readonly SmuVmRanging VmAuto = new SmuVmRanging("AUTO", 0);

        private SmuVmRanging(string name, int code) : base(name, code) { }
    }
}
