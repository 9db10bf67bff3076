// Stand-in for the instrument layer's PostSweepOutput: the output a source keeps after a sweep.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public enum PostSweepOutput
    {
        StartValue = 1
    }
}
