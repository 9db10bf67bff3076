namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Direct sampling of one channel: whether its unit supports it, whether it is on, its
    /// setting and its samples.
    /// </summary>
    public interface ISmuDirectSampling
    {
        bool Supporting { get; }

        bool Enabled { get; set; }

        ISmuDirectSamplerSetting Setting { get; }

        ISmuDirectSamplerBuffer<double, double> Buffer { get; }
    }
}
