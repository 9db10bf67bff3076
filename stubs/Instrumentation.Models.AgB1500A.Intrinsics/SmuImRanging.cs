// Stand-in for the instrument layer's SmuImRanging: the ranging of an SMU's current measurement.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuImRanging : SmuRanging
    {
        public static readonly SmuImRanging ImAuto = new SmuImRanging("AUTO", 0);

        private SmuImRanging(string name, int code) : base(name, code) { }
    }
}
