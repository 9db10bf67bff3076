namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Options a host hands to a tracer test when it creates a setup.
    /// </summary>
    public interface ITracerTestOptions
    {
    }
}
