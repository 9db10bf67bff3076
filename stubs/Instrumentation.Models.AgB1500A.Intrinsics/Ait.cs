// Stand-in for the instrument layer's Ait: an A/D converter integration-time command.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class Ait : AsciiCommand
    {
    }
}
