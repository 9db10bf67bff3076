/*
 * Adds the pulse period, with its offered choices, to the channels' common monitor setting.
 */
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public interface ISmuPulseCommonSetting : ISmuMonitorCommonSetting
    {
        IQualifiedDouble PulsePeriod { get; set; }

        IQualifiedDouble[] PulsePeriods { get; }
    }
}
