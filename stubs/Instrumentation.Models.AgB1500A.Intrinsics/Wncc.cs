// Stand-in for the instrument layer's Wncc command (a parameterless sweep-control command).
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Wncc : AsciiCommand
    {
    }
}
