// Stand-in for the instrument layer's SmuVsRanging: the ranging of an SMU's source voltage.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuVsRanging : SmuRanging
    {
        public static readonly SmuVsRanging VsAuto = new SmuVsRanging("AUTO", 0);

        private SmuVsRanging(string name, int code) : base(name, code) { }
    }
}
