/*
 * Indexed list of test descriptors; IndexOf gives a descriptor's position in it.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface ITracerTestCatalog
    {
        int Count { get; }

        ITracerTestDescriptor this[int index] { get; }

        int IndexOf(ITracerTestDescriptor descriptor);
    }
}
