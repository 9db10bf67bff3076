namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// What a channel forces: a voltage or a current, steady or pulsed.
    /// </summary>
    public enum SmuOutputMode
    {
        V,
        I,
        VPulse,
        IPulse
    }
}
