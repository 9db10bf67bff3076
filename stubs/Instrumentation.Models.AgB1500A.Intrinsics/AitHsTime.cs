// Stand-in for the instrument layer's AitHsTime command: the aperture time of staircase measurements.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class AitHsTime : AitHs
    {
    }
}
