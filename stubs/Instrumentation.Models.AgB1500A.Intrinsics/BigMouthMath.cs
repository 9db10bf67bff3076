// Stand-in for the instrument layer's BigMouthMath: the module only names it in using aliases.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public static class BigMouthMath
    {
    }
}
