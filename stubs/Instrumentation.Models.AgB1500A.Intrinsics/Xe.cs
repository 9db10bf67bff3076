// Stand-in for the instrument layer's Xe command: runs the measurement set up by the commands
// written before it.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Xe : AsciiCommand
    {
    }
}
