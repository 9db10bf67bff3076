// Stand-in for the instrument layer's SmuIsRanging: the ranging of an SMU's source current.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class SmuIsRanging : SmuRanging
    {
        public static readonly SmuIsRanging IsAuto = new SmuIsRanging("AUTO", 0);

        private SmuIsRanging(string name, int code) : base(name, code) { }
    }
}
