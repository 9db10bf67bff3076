namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Names the data of one channel.
    /// </summary>
    public interface ISmuDataName
    {
    }
}
