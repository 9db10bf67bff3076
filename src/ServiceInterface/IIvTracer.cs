namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The tracer of the I/V trace test.
    /// </summary>
    public interface IIvTracer<TX, TY> : ITracer<TX, TY>
    {
    }
}
