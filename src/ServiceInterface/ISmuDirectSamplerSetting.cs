using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// How one SMU samples its output directly: number of samples, duration, interval, delay.
    /// </summary>
    public interface ISmuDirectSamplerSetting
    {
        IQualifiedDouble Nos { get; set; }

        IQualifiedDouble Duration { get; set; }

        IQualifiedDouble Interval { get; set; }

        IQualifiedDouble Delay { get; set; }
    }
}
