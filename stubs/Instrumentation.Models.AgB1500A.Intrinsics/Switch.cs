// Stand-in for the instrument layer's Switch: an on/off command parameter (the module only sets
// Off).
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public enum Switch
    {
        Off = 0
    }
}
