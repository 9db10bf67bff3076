/*
 * A tracer test setup, known through its profile of name and description.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface ITracerTestSetup
    {
        ITracerTestSetupProfile Profile { get; }
    }
}
