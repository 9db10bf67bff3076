/*
 * A tracer test setup whose tracer is the I/V tracer over doubles.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface IIvTracerTestSetup : ITracerTestSetup
    {
        IIvTracer<double, double> Tracer { get; }
    }
}
