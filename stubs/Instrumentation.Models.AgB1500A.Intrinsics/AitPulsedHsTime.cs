// Stand-in for the instrument layer's AitPulsedHsTime command: the aperture time of pulsed
// measurements.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class AitPulsedHsTime : AitHs
    {
    }
}
