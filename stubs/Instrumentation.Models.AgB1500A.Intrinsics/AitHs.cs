// Stand-in for the instrument layer's AitHs: the high-speed A/D converter's aperture time [s].
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class AitHs : Ait
    {
        public double ApertureTime { get; set; }
    }
}
