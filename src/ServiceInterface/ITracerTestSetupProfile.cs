namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The name and description of one setup and the kind of test it is.
    /// </summary>
    public interface ITracerTestSetupProfile
    {
        string Name { get; set; }

        string Description { get; set; }

        ITracerTestProfile TestProfile { get; }
    }
}
