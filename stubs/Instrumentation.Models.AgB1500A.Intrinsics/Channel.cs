// Stand-in for the instrument layer's Channel: the channel number of a unit in the mainframe.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public enum Channel
    {
        Ch1 = 1,
        Ch2 = 2,
        Ch3 = 3,
        Ch4 = 4
    }
}
