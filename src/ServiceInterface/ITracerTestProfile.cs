using Agilent.B1500.Test.Methods.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A kind of tracer test: its name, description and icon.
    /// </summary>
    public interface ITracerTestProfile : ITestProfile
    {
    }
}
