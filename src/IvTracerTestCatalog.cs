namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Catalog of the I/V trace test: imports a package made for it and offers its provider.
    /// </summary>
    public class IvTracerTestCatalog : TracerTestCatalog
    {
        public IvTracerTestCatalog() : base(new TracerTestProvider[] { new IvTracerTestProvider() }) { }
    }
}
