using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The pulse of one channel: its delay, width and base.
    /// </summary>
    public interface ISmuPulseChannelSetting
    {
        IQualifiedDouble PulseDelay { get; set; }

        IQualifiedDouble[] PulseDelays { get; }

        IQualifiedDouble Duration { get; set; }

        IQualifiedDouble[] Durations { get; }

        IQualifiedDouble PulseBase { get; set; }

        IQualifiedDouble[] PulseBases { get; }
    }
}
