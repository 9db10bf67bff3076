namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A point with an X and a Y coordinate.
    /// </summary>
    public interface ISample<TX, TY>
    {
        TX X { get; }

        TY Y { get; }
    }
}
