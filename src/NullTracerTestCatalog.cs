/*
 * Empty catalog with no providers, so Count is zero and ImportSetup finds no setup.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class NullTracerTestCatalog : TracerTestCatalog
    {
        public NullTracerTestCatalog() : base(new TracerTestProvider[] { }) { }
    }
}
